/*
 * Keeps the player's save state as named values in ObscuredPrefs, with one static property per
 * setting that reads the stored value or a DEF_ default and writes straight back. Gold and
 * experience are held as decimal strings parsed into longs. Changes go through SetGold and SetExp,
 * which clamp to plus or minus a cap and first copy the old value into a "previous" key so
 * CheckAndRollbackIfNeeded* can restore it. Buying and spending paid gold also adjust a separate
 * balance and send the amount to a server URL through HttpManager. The nested DataBox copies most
 * properties into fields and later writes them all back and saves.
 */
using UnityEngine;

using MyLib;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// ユーザーデータクラス
/// </summary>
public static class UserData
{
	//================================================================================
	// Constant keys
	//================================================================================

	private static readonly string KEY_DATABASE_VERSION = "KEY_DATABASE_VERSION";	//データベースバージョン
	/// <summary>
	/// Each KEY_ string is the name under which ObscuredPrefs stores one value, so renaming a key
	/// makes its property read the default instead of data already stored under the old name.
	/// </summary>
	private static readonly string KEY_UPDATING_DATABASE = "KEY_UPDATING_DATABASE";	//データベース更新フラグ

	private static readonly string KEY_PURCHASE_TABLE_VERSION = "KEY_PURCHASE_TABLE_VERSION";	//課金テーブルバージョン

	/// <summary>
	/// Gold, paid balance and experience use string keys, so these values round-trip as decimal
	/// text and are parsed into long on every read.
	/// </summary>
	private static readonly string KEY_HAVE_GOLD = "KEY_HAVE_GOLD";				//お金
	private static readonly string KEY_GOLD_BALANCE = "KEY_GOLD_BALANCE";		//有償お金残り
	/// <summary>
	/// The PREV keys are written only by SetGold, SetExp and BoxToData, and hold the value from
	/// before the latest change so a rollback has something to restore.
	/// </summary>
	private static readonly string KEY_PREV_HAVE_GOLD = "KEY_PREV_HAVE_GOLD";	//お金不正チェック用
	private static readonly string KEY_HAVE_EXP = "KEY_HAVE_EXP";				//経験値
	private static readonly string KEY_PREV_HAVE_EXP = "KEY_PREV_HAVE_EXP";		//経験値不正チェック用

	/// <summary>
	/// Medals and omake points also use string storage like gold, but have no previous-value key,
	/// no cap and no rollback.
	/// </summary>
	private static readonly string KEY_HAVE_MEDAL = "KEY_HAVE_MEDAL";					//クリアメダル（課金ではない）
	private static readonly string KEY_HAVE_OMAKE_POINT = "KEY_HAVE_OMAKE_POINT";		//おまけOP（課金ではない）

	private static readonly string KEY_EXTENSION_PARTY_NUM = "KEY_EXTENSION_PARTY_NUM";	//拡張パーティ数（課金）

	private static readonly string KEY_LAST_LOGIN_DATE = "KEY_LAST_LOGIN_DATE";	//最終ログイン日

	private static readonly string KEY_BATTLE_SPEED = "KEY_BATTLE_SPEED";		//戦闘の速さ

	private static readonly string KEY_OPENING_FLG = "KEY_OPENING_FLG";			//オープニング閲覧フラグ
	private static readonly string KEY_GAME_CLEAR_FLG = "KEY_GAME_CLEAR_FLG";	//ゲームクリアフラグ

	private static readonly string KEY_OMAKE_EPILOGUE_1_FLG = "KEY_OMAKE_EPILOGUE_1_FLG";	//おまけエピローグ1開放フラグ
	private static readonly string KEY_OMAKE_EPILOGUE_2_FLG = "KEY_OMAKE_EPILOGUE_2_FLG";	//おまけエピローグ2開放フラグ

	/// <summary>
	/// These four keys are read and written only through LeftStateFlg, FinishLeftDate,
	/// LeftDungeonId and LeftParameterString; the flag is stored as 1 or 0 even though its comment
	/// refers to LEFT_STATE.
	/// </summary>
	private static readonly string KEY_LEFT_STATE_FLG = "KEY_LEFT_STATE_FLG";		//挑戦中状態フラグ(LEFT_STATE参照)
	private static readonly string KEY_FINISH_LEFT_DATE = "KEY_FINISH_LEFT_DATE";	//挑戦終了日時
	private static readonly string KEY_LEFT_DUNGEON_ID = "KEY_LEFT_DUNGEON_ID";		//挑戦ダンジョンID
	private static readonly string KEY_LEFT_PARAMETER_STRING = "KEY_LEFT_PARAMETER_STRING";		//1週間放置パラメータ

	private static readonly string KEY_ENABLE_BGM_FLG = "KEY_ENABLE_BGM_FLG";		//BGMフラグ
	private static readonly string KEY_ENABLE_SOUND_FLG = "KEY_ENABLE_SOUND_FLG";	//SEフラグ

	private static readonly string KEY_BGM_VOLUME = "KEY_BGM_VOLUME";		//BGM音量
	private static readonly string KEY_SOUND_VOLUME = "KEY_SOUND_VOLUME";	//SE音量

	private static readonly string KEY_USE_LANGUAGE_FLG = "KEY_USE_LANGUAGE_FLG";		//言語

	private static readonly string KEY_DUNGEON_LIST_SORT_FLG = "KEY_DUNGEON_LIST_SORT_FLG";		//ダンジョンリストソートフラグ

	private static readonly string KEY_CHARA_MAKE_SCENE_ALREADY_NOTICE_FLG = "KEY_CHARA_MAKE_SCENE_ALREADY_NOTICE_FLG";	//パーティ作成画面初回通知済みフラグ
	private static readonly string KEY_ENEMY_STATUS_SCENE_ALREADY_NOTICE_FLG = "KEY_ENEMY_STATUS_SCENE_ALREADY_NOTICE_FLG";	//モンスター図鑑初回通知済みフラグ

	private static readonly string KEY_LEVELUP_ACTION_ALREADY_NOTICE_FLG = "KEY_LEVELUP_ACTION_ALREADY_NOTICE_FLG";	//レベルアップ初回通知済みフラグ
	private static readonly string KEY_SKILL_LEARN_ACTION_ALREADY_NOTICE_FLG = "KEY_SKILL_LEARN_ACTION_ALREADY_NOTICE_FLG";	//スキル習得初回通知済みフラグ

	private static readonly string KEY_REVIEW_ALREADY_NOTICE_FLG = "KEY_REVIEW_ALREADY_NOTICE_FLG";	//レビュー用ダイアログ通知済みフラグ
	private static readonly string KEY_ELIZA_ALREADY_NOTICE_FLG = "KEY_ELIZA_ALREADY_NOTICE_FLG";		//エリザ酒場通知済みフラグ

	private static readonly string KEY_GAME_CLEAR_ALREADY_NOTICE_FLG = "KEY_GAME_CLEAR_ALREADY_NOTICE_FLG";	//ゲームクリア通知済みフラグ

	private static readonly string KEY_GAME_CLEAR_ALREADY_POST_FLG = "KEY_GAME_CLEAR_ALREADY_POST_FLG";	//本番クリアポスト済みフラグ
	private static readonly string KEY_ELIZA_CLEAR_ALREADY_POST_FLG = "KEY_ELIZA_CLEAR_ALREADY_POST_FLG";	//エリザ酒場クリアポスト済みフラグ
	private static readonly string KEY_OMAKE_CLEAR_ALREADY_POST_FLG = "KEY_OMAKE_CLEAR_ALREADY_POST_FLG";	//おまけポスト済みフラグ

	private static readonly string KEY_AUTO_SELLING_RANK = "KEY_AUTO_SELLING_RANK";		//自動売却レアリティ設定

	/// <summary>
	/// The KEY_BATTLE_ group stores in-progress battle state (dungeon, floor, cursors, gains,
	/// remaining turns), each read back through the matching Battle* property.
	/// </summary>
	private static readonly string KEY_BATTLE_NOW_FLG = "KEY_BATTLE_NOW_FLG";			//戦闘中状態
	private static readonly string KEY_BATTLE_DUNGEON_ID = "KEY_BATTLE_DUNGEON_ID";		//挑戦しているダンジョンID
	private static readonly string KEY_BATTLE_FLOOR_NUM = "KEY_BATTLE_FLOOR_NUM";		//挑戦しているフロア

	private static readonly string KEY_BATTLE_IS_RAID = "KEY_BATTLE_IS_RAID";									//レイド戦か
	private static readonly string KEY_BATTLE_IS_SUCCESS_CAMP_TRAP = "KEY_BATTLE_IS_SUCCESS_CAMP_TRAP";			//宝箱を見破っているか
	private static readonly string KEY_BATTLE_IS_PANIC = "KEY_BATTLE_IS_PANIC";									//戦闘エスケープか

	private static readonly string KEY_BATTLE_ACTION_SET_NUM = "KEY_BATTLE_ACTION_SET_NUM";						//行動する作戦内容インデックス
	private static readonly string KEY_BATTLE_ACTION_TURN_NUM = "KEY_BATTLE_ACTION_TURN_NUM";					//行動するターン
	private static readonly string KEY_BATTLE_ACTION_TIMING_NUM = "KEY_BATTLE_ACTION_TIMING_NUM";				//行動するタイミング
	private static readonly string KEY_BATTLE_TEAM_CORSOR_INDEX_NUM = "KEY_BATTLE_TEAM_CORSOR_INDEX_NUM";		//戦闘中のカーソル

	private static readonly string KEY_BATTLE_ACTION_ORDER_FLG = "KEY_BATTLE_ACTION_ORDER_FLG";					//行動順固定状態

	private static readonly string KEY_BATTLE_RESTABLE_NUM = "KEY_BATTLE_RESTABLE_NUM";				//ダンジョン内で休める回数

	private static readonly string KEY_BATTLE_GET_EXP = "KEY_BATTLE_GET_EXP";						//獲得経験値
	private static readonly string KEY_BATTLE_GET_ITEM_IDS = "KEY_BATTLE_GET_ITEM_IDS";				//獲得アイテムのID群
	private static readonly string KEY_BATTLE_GET_ITEM_LEVELS = "KEY_BATTLE_GET_ITEM_LEVELS";		//獲得アイテムのレベル群

	private static readonly string KEY_BATTLE_TEAM_CORSOR_PARTY = "KEY_BATTLE_TEAM_CORSOR_PARTY";	//戦闘中のカーソルパーティ
	private static readonly string KEY_BATTLE_TEAM_CORSOR_ENEMY = "KEY_BATTLE_TEAM_CORSOR_ENEMY";	//戦闘中のカーソルエネミー

	private static readonly string KEY_BATTLE_REMAINDER_TURN = "KEY_BATTLE_REMAINDER_TURN";	//戦闘中の残り戦闘ターン

	/// <summary>
	/// User identity keys; UserId, UserName and PvId hold strings exactly as given, with no format
	/// check in this class.
	/// </summary>
	private static readonly string KEY_USER_ID = "KEY_USER_ID";					//ユーザーID
	private static readonly string KEY_USER_NAME = "KEY_USER_NAME";				//ユーザー名
	private static readonly string KEY_PV_ID = "KEY_PV_ID";						//パスワード番号
	private static readonly string KEY_SUBMIT_PV_DATA_VERSION = "KEY_SUBMIT_PV_DATA_VERSION";	//申請済みのパスワードバージョン
	private static readonly string KEY_IS_DATA_TAKEOVER = "KEY_IS_DATA_TAKEOVER";				//データ引き継ぎ済み

	private static readonly string KEY_OMAKE_SCENARIO_FLG_1 = "KEY_OMAKE_SCENARIO_FLG_1";				//おまけシナリオ１のフラグ
	private static readonly string KEY_OMAKE_SCENARIO_FLG_2 = "KEY_OMAKE_SCENARIO_FLG_2";				//おまけシナリオ２のフラグ
	private static readonly string KEY_OMAKE_DUNGEON_FLG = "KEY_OMAKE_DUNGEON_FLG";						//おまけダンジョンのフラグ

	//================================================================================
	// Default
	//================================================================================

	private static readonly int DEF_DATABASE_VERSION = 0;	//データベースバージョン
	/// <summary>
	/// A DEF_ value is returned whenever its key has never been stored, so changing one changes
	/// what existing players with no stored value see, not what is already saved.
	/// </summary>
	private static readonly int DEF_UPDATING_DATABASE = 0;	//データベース更新フラグ

	private static readonly int DEF_PURCHASE_TABLE_VERSION = 0;		//課金テーブルバージョン

	/// <summary>
	/// In a Define.DEBUG build a fresh save starts with 500000 gold, otherwise 0; the value becomes
	/// the default text passed to GetString, which is then parsed like stored data.
	/// </summary>
	private static readonly ObscuredLong DEF_HAVE_GOLD = (Define.DEBUG)? 500000 : 0;	//お金
	private static readonly ObscuredLong DEF_PREV_HAVE_GOLD = 0;	//お金不正チェック用
	private static readonly ObscuredLong DEF_GOLD_BALANCE = 0;		//有償GOLD残り
	/// <summary>
	/// The debug default of 1000000000 experience is below HAVE_EXP_MAX, so a debug save does not
	/// trip the experience rollback.
	/// </summary>
	private static readonly ObscuredLong DEF_HAVE_EXP = (Define.DEBUG)? 1000000000 : 0;		//経験値
	private static readonly ObscuredLong DEF_PREV_HAVE_EXP = 0;		//経験値不正チェック用

	/// <summary>
	/// Debug builds also start with 1000000000 medals and omake points; these have no cap, so the
	/// value is kept as is.
	/// </summary>
	private static readonly ObscuredLong DEF_HAVE_MEDAL = (Define.DEBUG)? 1000000000 : 0;			//クリアメダル（課金ではない）
	private static readonly ObscuredLong DEF_HAVE_OMAKE_POINT = (Define.DEBUG)? 1000000000 : 0;	//おまけOP（課金ではない）

	private static readonly int DEF_EXTENSION_PARTY_NUM = 0;	//拡張パーティ数（課金）

	private static readonly string DEF_LAST_LOGIN_DATE = "";	//最終ログイン日

	private static readonly int DEF_BATTLE_SPEED = 0;		//戦闘の速さ

	/// <summary>
	/// The opening flag defaults to 1, so OpeningFlg reads true until something stores a value.
	/// </summary>
	private static readonly int DEF_OPENING_FLG = 1;		//オープニング閲覧フラグ
	private static readonly int DEF_GAME_CLEAR_FLG = 0;		//ゲームクリアフラグ

	private static readonly int DEF_OMAKE_EPILOGUE_1_FLG = 0;	//おまけエピローグ1開放フラグ
	private static readonly int DEF_OMAKE_EPILOGUE_2_FLG = 0;	//おまけエピローグ2開放フラグ

	private static readonly int DEF_LEFT_STATE_FLG = 0;			//挑戦中状態フラグ(LEFT_STATE参照)
	private static readonly string DEF_FINISH_LEFT_DATE = "";	//挑戦終了日時
	private static readonly int DEF_LEFT_DUNGEON_ID = 0;		//挑戦ダンジョンID
	private static readonly string DEF_LEFT_PARAMETER_STRING = "";		//1週間放置パラメータ

	/// <summary>
	/// Background music and sound effects are both on by default, since the flags read true when
	/// the stored int is 1.
	/// </summary>
	private static readonly int DEF_ENABLE_BGM_FLG = 1;			//BGMフラグ
	private static readonly int DEF_ENABLE_SOUND_FLG = 1;		//SEフラグ

	/// <summary>
	/// Volumes default to full (1.0f); the setters store whatever float they get, without clamping.
	/// </summary>
	private static readonly float DEF_BGM_VOLUME = 1.0f;		//BGM音量
	private static readonly float DEF_SOUND_VOLUME = 1.0f;	//SE音量

	/// <summary>
	/// UseLanguage returns this -1 until a language value is stored; the class passes it on
	/// unchanged.
	/// </summary>
	private static readonly int DEF_USE_LANGUAGE_FLG = -1;	//言語

	/// <summary>
	/// DungeonListSortFlg reads true until a value is stored.
	/// </summary>
	private static readonly int DEF_DUNGEON_LIST_SORT_FLG = 1;	//ダンジョンリストソートフラグ

	private static readonly int DEF_CHARA_MAKE_SCENE_ALREADY_NOTICE_FLG = 0;	//パーティ作成画面初回通知済みフラグ
	private static readonly int DEF_ENEMY_STATUS_SCENE_ALREADY_NOTICE_FLG = 0;	//モンスター図鑑初回通知済みフラグ

	private static readonly int DEF_LEVELUP_ACTION_ALREADY_NOTICE_FLG = 0;		//レベルアップ初回通知済みフラグ
	private static readonly int DEF_SKILL_LEARN_ACTION_ALREADY_NOTICE_FLG = 0;	//スキル習得初回通知済みフラグ

	private static readonly int DEF_REVIEW_ALREADY_NOTICE_FLG = 0;	//レビュー用ダイアログ通知済みフラグ
	private static readonly int DEF_ELIZA_ALREADY_NOTICE_FLG = 0;	//エリザ酒場通知済みフラグ

	private static readonly int DEF_GAME_CLEAR_ALREADY_NOTICE_FLG = 0;	//ゲームクリア通知済みフラグ

	private static readonly int DEF_GAME_CLEAR_ALREADY_POST_FLG = 0;	//本番クリアポスト済みフラグ
	private static readonly int DEF_ELIZA_CLEAR_ALREADY_POST_FLG = 0;	//エリザ酒場クリアポスト済みフラグ
	private static readonly int DEF_OMAKE_CLEAR_ALREADY_POST_FLG = 0;	//おまけポスト済みフラグ

	private static readonly int DEF_AUTO_SELLING_RANK = 0;		//自動売却レアリティ設定

	private static readonly int DEF_BATTLE_NOW_FLG = 0;				//戦闘中状態
	private static readonly int DEF_BATTLE_DUNGEON_ID = 0;			//挑戦しているダンジョンID
	private static readonly int DEF_BATTLE_FLOOR_NUM = 0;			//挑戦しているフロア

	private static readonly int DEF_BATTLE_IS_RAID = 0;					//レイド戦か
	private static readonly int DEF_BATTLE_IS_SUCCESS_CAMP_TRAP = 0;	//宝箱を見破っているか
	private static readonly int DEF_BATTLE_IS_PANIC = 0;					//戦闘エスケープか

	private static readonly int DEF_BATTLE_ACTION_SET_NUM = 0;					//行動する作戦内容インデックス
	private static readonly int DEF_BATTLE_ACTION_TURN_NUM = 0;					//行動するターン
	private static readonly int DEF_BATTLE_ACTION_TIMING_NUM = 0;				//行動するタイミング
	private static readonly int DEF_BATTLE_TEAM_CORSOR_INDEX_NUM = 0;			//戦闘中のカーソル

	private static readonly int DEF_BATTLE_REMAINDER_TURN = 0;					//戦闘中の残り戦闘ターン

	private static readonly int DEF_BATTLE_ACTION_ORDER_FLG = 0;				//行動順固定状態

	private static readonly int DEF_BATTLE_RESTABLE_NUM = 0;		//ダンジョン内で休める回数

	private static readonly int DEF_BATTLE_GET_EXP = 0;				//獲得経験値
	private static readonly string DEF_BATTLE_GET_ITEM_IDS = "";	//獲得アイテムのID群
	private static readonly string DEF_BATTLE_GET_ITEM_LEVELS = "";	//獲得アイテムのレベル群

	private static readonly int DEF_BATTLE_TEAM_CORSOR_PARTY = 0;	//戦闘中のカーソルパーティ
	private static readonly int DEF_BATTLE_TEAM_CORSOR_ENEMY = 0;	//戦闘中のカーソルエネミー

	private static readonly string DEF_USER_ID = "";	//ユーザーID
	private static readonly string DEF_USER_NAME = "";	//ユーザー名
	private static readonly string DEF_PV_ID = "";	//パスワード番号
	private static readonly int DEF_SUBMIT_PV_DATA_VERSION = 0;	//申請済みのパスワードバージョン
	private static readonly int DEF_IS_DATA_TAKEOVER = 0;	//データ引き継ぎ済み

	private static readonly int DEF_OMAKE_SCENARIO_FLG_1 = 0;	//おまけシナリオ１のフラグ
	private static readonly int DEF_OMAKE_SCENARIO_FLG_2 = 0;	//おまけシナリオ２のフラグ
	private static readonly int DEF_OMAKE_DUNGEON_FLG = 0;		//おまけダンジョンのフラグ

	//================================================================================
	// 限界値
	//================================================================================
	private static readonly ObscuredLong HAVE_EXP_MAX = 9999999999; //保持経験値の上限
	/// <summary>
	/// Gold is capped at 9,999,999 and experience at 9,999,999,999; the experience cap exceeds the
	/// int range, which is why these values are kept as long.
	/// </summary>
	private static readonly ObscuredLong HAVE_GOLD_MAX = 9999999; //保持金貨の上限
	
	//================================================================================
	// Save Operator
	//================================================================================

	/// <summary>
	/// 保存処理
	/// </summary>
	public static void Save()
	{
		// セーブ実行
		ObscuredPrefs.Save();
	}

	//================================================================================
	// Property
	//================================================================================

	/// <summary>
	/// データベースバージョン
	/// </summary>
	public static int DatabaseVersion
	{
		// GetInt yields DEF_DATABASE_VERSION when the key is missing; the setter stores in
		// ObscuredPrefs without calling Save, so a caller must still call Save to flush.
		get{ return ObscuredPrefs.GetInt(KEY_DATABASE_VERSION, DEF_DATABASE_VERSION); }
		set{ ObscuredPrefs.SetInt(KEY_DATABASE_VERSION, value); }
	}

	/// <summary>
	/// データベース更新中フラグ
	/// </summary>
	public static bool IsUpdatingDatabase
	{
		// Booleans are stored as 1 or 0, and only an exact 1 reads as true; any other stored
		// integer reads as false.
		get{ return (ObscuredPrefs.GetInt(KEY_UPDATING_DATABASE, DEF_UPDATING_DATABASE) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_UPDATING_DATABASE, (value == true)? 1 : 0); }
	}

	/// <summary>
	/// 課金テーブルバージョン
	/// </summary>
	public static int PurchaseTableVersion
	{
		// Same int-with-default pattern as DatabaseVersion.
		get{ return ObscuredPrefs.GetInt(KEY_PURCHASE_TABLE_VERSION, DEF_PURCHASE_TABLE_VERSION); }
		set{ ObscuredPrefs.SetInt(KEY_PURCHASE_TABLE_VERSION, value); }
	}
		
	/// <summary>
	/// 所持金取得処理
	/// </summary>
	private static long HaveGold
	{
		//所持金
		get
		{
			// The read parses the stored decimal text, falling back to the default's text when the
			// key is absent.
			try{
				return long.Parse(ObscuredPrefs.GetString(KEY_HAVE_GOLD, DEF_HAVE_GOLD.ToString()));
			} catch {
				// Any parse failure, for example stored text that is not a number, returns
				// long.MaxValue; that lies above HAVE_GOLD_MAX, so CheckAndRollbackIfNeededGold
				// will treat it as out of range and restore the previous value.
				return long.MaxValue;
			}
		}
		// Private, so outside code changes gold only through SetGold and the methods built on it,
		// or through DataBox.BoxToData.
		set{ ObscuredPrefs.SetString(KEY_HAVE_GOLD, value.ToString()); }
	}
    /// <summary>
	/// 所持有償お金取得処理
	/// </summary>
    private static long GoldBalance
    {
        //有償お金残り
        get{ return long.Parse(ObscuredPrefs.GetString(KEY_GOLD_BALANCE, DEF_GOLD_BALANCE.ToString())); }
        // Unlike HaveGold, this getter has no try/catch, so a stored string that long.Parse
        // rejects raises its exception to the caller, including DataToBox.
        set{ ObscuredPrefs.SetString(KEY_GOLD_BALANCE, value.ToString()); }
    }

	/// <summary>
	/// 前回の所持金取得処理
	/// </summary>
	private static long PrevHaveGold
	{
		//所持金
		get{ return long.Parse(ObscuredPrefs.GetString(KEY_PREV_HAVE_GOLD, DEF_PREV_HAVE_GOLD.ToString())); }
		// Read only by CheckAndRollbackIfNeededGold and DataToBox; it is not range-checked, so a
		// rollback restores whatever it holds.
		set{ ObscuredPrefs.SetString(KEY_PREV_HAVE_GOLD, value.ToString()); }
	}

	/// <summary>
	/// 所持金取得処理
	/// </summary>
	public static long GetHaveGold()
	{		
		// Public read of the current total; it can return long.MaxValue when the stored text does
		// not parse.
		return HaveGold;
	}

	/// <summary>
	/// 所持金追加処理
	/// </summary>
	public static void AddGold( long gold )
	{
		// A negative amount subtracts; the sum is clamped by SetGold, so holding 9,999,000 and
		// adding 5,000 gives 10,004,000, which is stored as 9,999,999.
		SetGold( GetHaveGold() + gold );
	}

	/// <summary>
	/// 所持金追加処理
	/// </summary>
	public static void AddGoldToBuy(MonoBehaviour mono, long gold, long balance)
	{
		// The whole purchased amount goes into total gold (clamped), while balance records the
		// paid part separately and is added to GoldBalance without any cap.
		AddGold( gold );
        // Compound assignment reads, parses, adds and writes the string back, so a malformed
        // stored balance throws here after AddGold has already changed the total.
        GoldBalance += balance;
		//ギフトコインの記録
		HttpManager.GetAsciiData(mono, Define.SERVER_URL_HISTORY_COIN_BUY + balance, new IHttpManagerListener(true));
	}

	/// <summary>
	/// 所持金使用処理
	/// </summary>
	public static void UseGold(MonoBehaviour mono, long gold)
	{
		// The total is reduced first and may go negative down to -HAVE_GOLD_MAX; the method does
		// not compare gold with the amount held.
		SetGold( GetHaveGold() - gold );
        //ギフトコインを使った記録
        long goldBalance = GoldBalance;
        // The paid balance is used up before anything else: it is reduced by the smaller of the
        // balance and the amount spent, and only when some paid balance exists.
        if(goldBalance > 0)
        {
            long useBalance;
            // Example: balance 800 and spending 500 takes 500, leaving 300; balance 300 and
            // spending 500 takes 300, leaving 0.
            if(goldBalance >= gold)
            {
                useBalance = gold;
            }
            else
            {
                useBalance = goldBalance;
            }
            // GoldBalance is updated before the request is sent, and the reported amount is the
            // paid part only, not the full amount spent.
            GoldBalance -= useBalance;

            // The same URL pattern as purchases, with the consumed amount appended and a listener
            // built with false.
            HttpManager.GetAsciiData(mono, Define.SERVER_URL_HISTORY_COIN_USE + useBalance, new IHttpManagerListener(false));
        }
	}

	/// <summary>
	/// 所持金設定処理
	/// </summary>
	public static void SetGold( long gold )
	{
		// The value before this change is saved first, so a rollback goes back exactly one SetGold
		// step; it is read through HaveGold, so a failed parse stores long.MaxValue as the
		// previous value.
		PrevHaveGold = HaveGold;

		// Clamping both ends keeps any value written here inside the range
		// CheckAndRollbackIfNeededGold accepts, so a SetGold result never triggers a rollback by
		// itself.
		if( gold > HAVE_GOLD_MAX ) gold = HAVE_GOLD_MAX;
		if( gold < -HAVE_GOLD_MAX ) gold = -HAVE_GOLD_MAX;

		HaveGold = gold;
	}

	/// <summary>
	/// Checks only the upper cap; for example holding 9,999,990 and adding 20 gives 10,000,010, so
	/// it returns false, whereas a negative result of any size still returns true.
	/// </summary>
	public static bool IsCanAddGold( long gold )
	{
		long next = GetHaveGold() + gold;
		return next <= HAVE_GOLD_MAX;
	}

	/// <summary>
	/// 所持金をチェックして、値が不正なら以前の値にロールバックする
	/// </summary>
	public static void CheckAndRollbackIfNeededGold()
	{
		// Out-of-range values can come from BoxToData, which writes HaveGold without clamping, or
		// from stored text that fails to parse and reads as long.MaxValue.
		long haveGold = GetHaveGold();

		bool isRollback = false;
		if( haveGold > HAVE_GOLD_MAX || haveGold < -HAVE_GOLD_MAX ) isRollback = true;

		if( isRollback == true )
		{
			// Restores the pre-change value and saves at once, so the repair is flushed even if
			// the caller never calls Save; PrevHaveGold itself is left unchanged.
			HaveGold = PrevHaveGold;
			Save();
		}
	}

	/// <summary>
	/// 所持経験値取得処理
	/// </summary>
	private static long HaveExp
	{
		//所持経験値
		get
		{
			// Same parse-or-default read as gold, applied to experience.
			try
			{
				return long.Parse(ObscuredPrefs.GetString(KEY_HAVE_EXP, DEF_HAVE_EXP.ToString()));
			}
			catch
			{
				// long.MaxValue is above HAVE_EXP_MAX, so an unparsable experience value is caught
				// by CheckAndRollbackIfNeededExp.
				return long.MaxValue;
			}
		}
		// Private setter; public changes go through SetExp, AddExp and UseExp.
		set{ ObscuredPrefs.SetString(KEY_HAVE_EXP, value.ToString()); }
	}

	/// <summary>
	/// 前回の所持経験値取得処理
	/// </summary>
	private static long PrevHaveExp
	{
		//所持経験値
		get { return long.Parse(ObscuredPrefs.GetString(KEY_PREV_HAVE_EXP, DEF_PREV_HAVE_EXP.ToString())); }
		// Holds the experience from before the most recent SetExp or BoxToData, for rollback use.
		set { ObscuredPrefs.SetString(KEY_PREV_HAVE_EXP, value.ToString()); }
	}

	/// <summary>
	/// 所持経験値追加処理
	/// </summary>
	public static void AddExp( long exp )
	{
		// Adds through SetExp, so the result is clamped at HAVE_EXP_MAX.
		SetExp( GetHaveExp() + exp );
	}

	/// <summary>
	/// 所持経験値使用処理
	/// </summary>
	public static void UseExp( long exp )
	{
		// Subtracts without checking the amount held; the result may go negative down to
		// -HAVE_EXP_MAX.
		SetExp( GetHaveExp() - exp );
	}

	/// <summary>
	/// 所持経験値設定処理
	/// </summary>
	public static void SetExp( long exp )
	{
		// As with gold, the old value is recorded before clamping, so a rollback undoes only the
		// latest SetExp.
		PrevHaveExp = HaveExp;

		// Example: 9,999,999,000 plus 5,000 is 10,000,004,000, which is stored as 9,999,999,999.
		if( exp > HAVE_EXP_MAX ) exp = HAVE_EXP_MAX;
		if( exp < -HAVE_EXP_MAX ) exp = -HAVE_EXP_MAX;

		HaveExp = exp;
	}

	/// <summary>
	/// 所持経験値をチェックして、値が不正なら以前の値にロールバックする
	/// </summary>
	public static void CheckAndRollbackIfNeededExp()
	{
		// Reads through HaveExp, so a parse failure appears as long.MaxValue and is rolled back.
		long haveExp = GetHaveExp();

		bool isRollback = false;
		if( haveExp > HAVE_EXP_MAX || haveExp < -HAVE_EXP_MAX ) isRollback = true;

		if( isRollback == true )
		{
			// Restores the previous experience and saves immediately, leaving PrevHaveExp as it
			// was.
			HaveExp = PrevHaveExp;
			Save();
		}
	}

	/// <summary>
	/// クリアメダル取得処理
	/// </summary>
	public static long HaveMedal
	{
		//クリアメダル
		get{
			// Medals are read with the same parse fallback to long.MaxValue, but nothing in this
			// class checks that result.
			try{
				return long.Parse(ObscuredPrefs.GetString(KEY_HAVE_MEDAL, DEF_HAVE_MEDAL.ToString()));
			}
			catch{
				return long.MaxValue;
			}
		}
		// Public setter with no clamp and no previous-value record, unlike gold and experience.
		set{ ObscuredPrefs.SetString(KEY_HAVE_MEDAL, value.ToString()); }
	}
	/// <summary>
	/// おまけOP取得処理
	/// </summary>
	public static long HaveOmakePoint
	{
		//おまけOP
		get{
			// Omake points follow the medal pattern: parse, or long.MaxValue on failure.
			try{
				return long.Parse(ObscuredPrefs.GetString(KEY_HAVE_OMAKE_POINT, DEF_HAVE_OMAKE_POINT.ToString()));
			}
			catch{
				return long.MaxValue;
			}
		}
		// Any long is stored as is; no cap or rollback applies.
		set{ ObscuredPrefs.SetString(KEY_HAVE_OMAKE_POINT, value.ToString()); }
	}

	/// <summary>
	/// 所持経験値取得処理
	/// </summary>
	public static long GetHaveExp()
	{
		// Public read of experience; may return long.MaxValue when the stored text does not parse.
		return HaveExp;
	}

	/// <summary>
	/// 拡張パーティ数取得処理
	/// </summary>
	public static int ExtensionPartyNum
	{
		//拡張パーティ数
		get{ return ObscuredPrefs.GetInt(KEY_EXTENSION_PARTY_NUM, DEF_EXTENSION_PARTY_NUM); }
		// Plain int storage with default 0; no upper limit is enforced here.
		set{ ObscuredPrefs.SetInt(KEY_EXTENSION_PARTY_NUM, value); }
	}

	/// <summary>
	/// 最終ログイン日取得処理
	/// </summary>
	public static string LastLoginDate
	{
		//最終ログイン日取得
		get{ return ObscuredPrefs.GetString(KEY_LAST_LOGIN_DATE, DEF_LAST_LOGIN_DATE); }
		// Stored as given; this class does not parse or validate the date text.
		set{ ObscuredPrefs.SetString(KEY_LAST_LOGIN_DATE, value); }
	}

	/// <summary>
	/// 戦闘アニメーションの速さ
	/// </summary>
	public static ANIMATION_SPEED BattleSpeed
	{
		//戦闘アニメーションの速さ
		get{ return (ANIMATION_SPEED)ObscuredPrefs.GetInt(KEY_BATTLE_SPEED, DEF_BATTLE_SPEED); }
		// Stored as the enum's int value; a stored int that matches no ANIMATION_SPEED member
		// still casts without error.
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_SPEED, (int)value); }
	}

	/// <summary>
	/// 挑戦中状態フラグ取得処理
	/// </summary>
	public static bool LeftStateFlg
	{
		// Bool stored as 1 or 0; any other stored integer reads as false.
		get{ return (ObscuredPrefs.GetInt(KEY_LEFT_STATE_FLG, DEF_LEFT_STATE_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_LEFT_STATE_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// 挑戦終了日時取得処理
	/// </summary>
	public static string FinishLeftDate
	{
		// Free-form text, read back exactly as written.
		get{ return ObscuredPrefs.GetString(KEY_FINISH_LEFT_DATE, DEF_FINISH_LEFT_DATE); }
		set{ ObscuredPrefs.SetString(KEY_FINISH_LEFT_DATE, value); }
	}

	/// <summary>
	/// 挑戦中ダンジョンID取得処理
	/// </summary>
	public static int LeftDungeonId
	{
		// Plain int with default 0.
		get{ return ObscuredPrefs.GetInt(KEY_LEFT_DUNGEON_ID, DEF_LEFT_DUNGEON_ID); }
		set{ ObscuredPrefs.SetInt(KEY_LEFT_DUNGEON_ID, value); }
	}

	/// <summary>
	/// 1週間放置パラメータ取得処理
	/// </summary>
	public static string LeftParameterString
	{
		// Stored as one string; any structure inside it is handled by the callers.
		get{ return ObscuredPrefs.GetString(KEY_LEFT_PARAMETER_STRING, DEF_LEFT_PARAMETER_STRING); }
		set{ ObscuredPrefs.SetString(KEY_LEFT_PARAMETER_STRING, value); }
	}

	/// <summary>
	/// BGMフラグ取得処理
	/// </summary>
	public static bool EnableBgmFlg
	{
		// Reads true unless a 0 or any value other than 1 has been stored.
		get{ return (ObscuredPrefs.GetInt(KEY_ENABLE_BGM_FLG, DEF_ENABLE_BGM_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_ENABLE_BGM_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// SEフラグ取得処理
	/// </summary>
	public static bool EnableSoundFlg
	{
		// Same 1/0 pattern as the music flag, default on.
		get{ return (ObscuredPrefs.GetInt(KEY_ENABLE_SOUND_FLG, DEF_ENABLE_SOUND_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_ENABLE_SOUND_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// BGM音量取得処理
	/// </summary>
	public static float BgmVolume
	{
		// GetFloat returns 1.0f until a volume is stored.
		get{ return ObscuredPrefs.GetFloat(KEY_BGM_VOLUME, DEF_BGM_VOLUME); }
		set{ ObscuredPrefs.SetFloat(KEY_BGM_VOLUME, value); }
	}

	/// <summary>
	/// SE音量取得処理
	/// </summary>
	public static float SoundVolume
	{
		// Sound-effect volume, default 1.0f, stored without clamping.
		get{ return ObscuredPrefs.GetFloat(KEY_SOUND_VOLUME, DEF_SOUND_VOLUME); }
		set{ ObscuredPrefs.SetFloat(KEY_SOUND_VOLUME, value); }
	}

	/// <summary>
	/// 言語取得処理
	/// </summary>
	public static int UseLanguage
	{
		// Returns the stored int or -1.
		get{ return ObscuredPrefs.GetInt(KEY_USE_LANGUAGE_FLG, DEF_USE_LANGUAGE_FLG); }
		set{ ObscuredPrefs.SetInt(KEY_USE_LANGUAGE_FLG, value); }
	}

	/// <summary>
	/// ダンジョンリストソートフラグ取得処理
	/// </summary>
	public static bool DungeonListSortFlg
	{
		// Bool stored as 1/0, reading true by default.
		get{ return (ObscuredPrefs.GetInt(KEY_DUNGEON_LIST_SORT_FLG, DEF_DUNGEON_LIST_SORT_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_DUNGEON_LIST_SORT_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// オープニング閲覧フラグ取得処理
	/// </summary>
	public static bool OpeningFlg
	{
		// Reads true by default because DEF_OPENING_FLG is 1.
		get{ return (ObscuredPrefs.GetInt(KEY_OPENING_FLG, DEF_OPENING_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_OPENING_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// ゲームクリアフラグ取得処理
	/// </summary>
	public static bool GameClearFlg
	{
		// Reads false until true is stored.
		get{ return (ObscuredPrefs.GetInt(KEY_GAME_CLEAR_FLG, DEF_GAME_CLEAR_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_GAME_CLEAR_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// おまけエピローグ1開放フラグ取得処理
	/// </summary>
	public static bool OmakeEpilogue1Flg
	{
		// Both epilogue flags use the 1/0 bool pattern and default to false.
		get{ return (ObscuredPrefs.GetInt(KEY_OMAKE_EPILOGUE_1_FLG, DEF_OMAKE_EPILOGUE_1_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_OMAKE_EPILOGUE_1_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// おまけエピローグ2開放フラグ取得処理
	/// </summary>
	public static bool OmakeEpilogue2Flg
	{
		get{ return (ObscuredPrefs.GetInt(KEY_OMAKE_EPILOGUE_2_FLG, DEF_OMAKE_EPILOGUE_2_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_OMAKE_EPILOGUE_2_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// パーティ作成画面初回通知済みフラグ取得処理
	/// </summary>
	public static bool CharaMakeSceneAlreadyNoticeFlg
	{
		// Each *AlreadyNoticeFlg defaults to false and stays true once set, until a later write or
		// a BoxToData changes it.
		get{ return (ObscuredPrefs.GetInt(KEY_CHARA_MAKE_SCENE_ALREADY_NOTICE_FLG, DEF_CHARA_MAKE_SCENE_ALREADY_NOTICE_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_CHARA_MAKE_SCENE_ALREADY_NOTICE_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// モンスター図鑑初回通知済みフラグ取得処理
	/// </summary>
	public static bool EnemyStatusSceneAlreadyNoticeFlg
	{
		get{ return (ObscuredPrefs.GetInt(KEY_ENEMY_STATUS_SCENE_ALREADY_NOTICE_FLG, DEF_ENEMY_STATUS_SCENE_ALREADY_NOTICE_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_ENEMY_STATUS_SCENE_ALREADY_NOTICE_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// レベルアップ初回通知済みフラグ取得処理
	/// </summary>
	public static bool LevelUpActionAlreadyNoticeFlg
	{
		get{ return (ObscuredPrefs.GetInt(KEY_LEVELUP_ACTION_ALREADY_NOTICE_FLG, DEF_LEVELUP_ACTION_ALREADY_NOTICE_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_LEVELUP_ACTION_ALREADY_NOTICE_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// スキル習得初回通知済みフラグ取得処理
	/// </summary>
	public static bool SkillLearnActionAlreadyNoticeFlg
	{
		get{ return (ObscuredPrefs.GetInt(KEY_SKILL_LEARN_ACTION_ALREADY_NOTICE_FLG, DEF_SKILL_LEARN_ACTION_ALREADY_NOTICE_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_SKILL_LEARN_ACTION_ALREADY_NOTICE_FLG, (value)? 1 : 0); }
	}


	/// <summary>
	/// レビュー用ダイアログ通知済みフラグ取得処理
	/// </summary>
	public static bool ReviewAlreadyNoticeFlg
	{
		// Same bool pattern, default false.
		get{ return (ObscuredPrefs.GetInt(KEY_REVIEW_ALREADY_NOTICE_FLG, DEF_REVIEW_ALREADY_NOTICE_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_REVIEW_ALREADY_NOTICE_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// エリザ酒場通知済みフラグ取得処理
	/// </summary>
	public static bool ElizaAlreadyNoticeFlg
	{
		get{ return (ObscuredPrefs.GetInt(KEY_ELIZA_ALREADY_NOTICE_FLG, DEF_ELIZA_ALREADY_NOTICE_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_ELIZA_ALREADY_NOTICE_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// ゲームクリア通知済みフラグ取得処理
	/// </summary>
	public static bool GameClearAlreadyNoticeFlg
	{
		// Same bool pattern, default false.
		get{ return (ObscuredPrefs.GetInt(KEY_GAME_CLEAR_ALREADY_NOTICE_FLG, DEF_GAME_CLEAR_ALREADY_NOTICE_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_GAME_CLEAR_ALREADY_NOTICE_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// 本番クリアポスト済みフラグ取得処理
	/// </summary>
	public static bool GameClearAlreadyPostFlg
	{
		// The three *AlreadyPostFlg values are separate keys, each defaulting to false.
		get{ return (ObscuredPrefs.GetInt(KEY_GAME_CLEAR_ALREADY_POST_FLG, DEF_GAME_CLEAR_ALREADY_POST_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_GAME_CLEAR_ALREADY_POST_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// エリザ酒場クリアポスト済みフラグ取得処理
	/// </summary>
	public static bool ElizaClearAlreadyPostFlg
	{
		get{ return (ObscuredPrefs.GetInt(KEY_ELIZA_CLEAR_ALREADY_POST_FLG, DEF_ELIZA_CLEAR_ALREADY_POST_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_ELIZA_CLEAR_ALREADY_POST_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// おまけクリアポスト済みフラグ取得処理
	/// </summary>
	public static bool OmakeClearAlreadyPostFlg
	{
		get{ return (ObscuredPrefs.GetInt(KEY_OMAKE_CLEAR_ALREADY_POST_FLG, DEF_OMAKE_CLEAR_ALREADY_POST_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_OMAKE_CLEAR_ALREADY_POST_FLG, (value)? 1 : 0); }
	}

	/// <summary>
	/// 自動売却レアリティ設定取得処理
	/// </summary>
	public static int AutoSellingRank
	{
		// Plain int; what each rank number selects is decided elsewhere.
		get{ return ObscuredPrefs.GetInt(KEY_AUTO_SELLING_RANK, DEF_AUTO_SELLING_RANK); }
		set{ ObscuredPrefs.SetInt(KEY_AUTO_SELLING_RANK, value); }
	}

	/// <summary>
	/// 戦闘中状態取得処理
	/// </summary>
	public static int BattleNowFlg
	{
		// Kept as an int rather than a bool, so values other than 0 and 1 are stored and returned
		// unchanged.
		get{ return ObscuredPrefs.GetInt(KEY_BATTLE_NOW_FLG, DEF_BATTLE_NOW_FLG); }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_NOW_FLG, value); }
	}

	/// <summary>
	/// 挑戦しているダンジョンID取得処理
	/// </summary>
	public static int BattleDungeonId
	{
		// Dungeon and floor for the battle in progress, both defaulting to 0.
		get{ return ObscuredPrefs.GetInt(KEY_BATTLE_DUNGEON_ID, DEF_BATTLE_DUNGEON_ID); }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_DUNGEON_ID, value); }
	}

	/// <summary>
	/// 挑戦しているフロア取得処理
	/// </summary>
	public static int BattleFloorNum
	{
		get{ return ObscuredPrefs.GetInt(KEY_BATTLE_FLOOR_NUM, DEF_BATTLE_FLOOR_NUM); }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_FLOOR_NUM, value); }
	}

	/// <summary>
	/// レイドバトルフラグ取得処理
	/// </summary>
	public static bool BattleIsRaid
	{
		// The three battle booleans use the 1/0 pattern and default to false.
		get{ return (ObscuredPrefs.GetInt(KEY_BATTLE_IS_RAID, DEF_BATTLE_IS_RAID) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_IS_RAID, (value)? 1 : 0); }
	}

	/// <summary>
	/// 宝箱を見破っているか取得処理
	/// </summary>
	public static bool BattleIsSuccessCampTrap
	{
		get{ return (ObscuredPrefs.GetInt(KEY_BATTLE_IS_SUCCESS_CAMP_TRAP, DEF_BATTLE_IS_SUCCESS_CAMP_TRAP) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_IS_SUCCESS_CAMP_TRAP, (value)? 1 : 0); }
	}

	/// <summary>
	/// 戦闘エスケープか
	/// </summary>
	public static bool BattleIsPanic
	{
		get{ return (ObscuredPrefs.GetInt(KEY_BATTLE_IS_PANIC, DEF_BATTLE_IS_PANIC) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_IS_PANIC, (value)? 1 : 0); }
	}

	/// <summary>
	/// 行動する作戦内容インデックス取得処理
	/// </summary>
	public static int BattleActionSetNum
	{
		// Plain int indexes and counters, each defaulting to 0.
		get{ return ObscuredPrefs.GetInt(KEY_BATTLE_ACTION_SET_NUM, DEF_BATTLE_ACTION_SET_NUM); }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_ACTION_SET_NUM, value); }
	}

	/// <summary>
	/// 行動するターン取得処理
	/// </summary>
	public static int BattleActionTurnNum
	{
		get{ return ObscuredPrefs.GetInt(KEY_BATTLE_ACTION_TURN_NUM, DEF_BATTLE_ACTION_TURN_NUM); }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_ACTION_TURN_NUM, value); }
	}

	/// <summary>
	/// 行動するタイミング取得処理
	/// </summary>
	public static int BattleActionTimingNum
	{
		get{ return ObscuredPrefs.GetInt(KEY_BATTLE_ACTION_TIMING_NUM, DEF_BATTLE_ACTION_TIMING_NUM); }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_ACTION_TIMING_NUM, value); }
	}

	/// <summary>
	/// 戦闘中のカーソル種別取得処理
	/// </summary>
	public static int BattleTeamCorsorIndexNum
	{
		get{ return ObscuredPrefs.GetInt(KEY_BATTLE_TEAM_CORSOR_INDEX_NUM, DEF_BATTLE_TEAM_CORSOR_INDEX_NUM); }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_TEAM_CORSOR_INDEX_NUM, value); }
	}

	/// <summary>
	/// 行動順固定フラグ取得処理
	/// </summary>
	public static int BattleActionOrderFlg
	{
		// Also an int despite the Flg name, so any integer is kept as stored.
		get{ return ObscuredPrefs.GetInt(KEY_BATTLE_ACTION_ORDER_FLG, DEF_BATTLE_ACTION_ORDER_FLG); }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_ACTION_ORDER_FLG, value); }
	}

	/// <summary>
	/// ダンジョン内で休める回数
	/// </summary>
	public static int BattleRestableNum
	{
		// Plain int with default 0; nothing here stops it going negative.
		get{ return ObscuredPrefs.GetInt(KEY_BATTLE_RESTABLE_NUM, DEF_BATTLE_RESTABLE_NUM); }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_RESTABLE_NUM, value); }
	}

	/// <summary>
	/// 獲得経験値取得処理
	/// </summary>
	public static int BattleGetExp
	{
		// Stored as an int, unlike the long total experience, so a single battle's gain must fit
		// in the int range.
		get{ return ObscuredPrefs.GetInt(KEY_BATTLE_GET_EXP, DEF_BATTLE_GET_EXP); }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_GET_EXP, value); }
	}

	/// <summary>
	/// 獲得アイテムのID群取得処理
	/// </summary>
	public static string BattleGetItemIds
	{
		// Item IDs and item levels are two independent string keys; this class does not check that
		// they stay in step.
		get{ return ObscuredPrefs.GetString(KEY_BATTLE_GET_ITEM_IDS, DEF_BATTLE_GET_ITEM_IDS); }
		set{ ObscuredPrefs.SetString(KEY_BATTLE_GET_ITEM_IDS, value); }
	}

	/// <summary>
	/// 獲得アイテムのレベル群取得処理
	/// </summary>
	public static string BattleGetItemLevels
	{
		get{ return ObscuredPrefs.GetString(KEY_BATTLE_GET_ITEM_LEVELS, DEF_BATTLE_GET_ITEM_LEVELS); }
		set{ ObscuredPrefs.SetString(KEY_BATTLE_GET_ITEM_LEVELS, value); }
	}

	/// <summary>
	/// 戦闘中のカーソル種別(パーティ)取得処理
	/// </summary>
	public static int BattleTeamCorsorParty
	{
		// Party and enemy cursors are separate int keys, each defaulting to 0.
		get{ return ObscuredPrefs.GetInt(KEY_BATTLE_TEAM_CORSOR_PARTY, DEF_BATTLE_TEAM_CORSOR_PARTY); }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_TEAM_CORSOR_PARTY, value); }
	}

	/// <summary>
	/// 戦闘中のカーソル種別(エネミー)取得処理
	/// </summary>
	public static int BattleTeamCorsorEnemy
	{
		get{ return ObscuredPrefs.GetInt(KEY_BATTLE_TEAM_CORSOR_ENEMY, DEF_BATTLE_TEAM_CORSOR_ENEMY); }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_TEAM_CORSOR_ENEMY, value); }
	}

	/// <summary>
	/// 戦闘中の残り戦闘ターン
	/// </summary>
	public static int BattleRemainderTurn
	{
		// Remaining battle turns, default 0.
		get{ return ObscuredPrefs.GetInt(KEY_BATTLE_REMAINDER_TURN, DEF_BATTLE_REMAINDER_TURN); }
		set{ ObscuredPrefs.SetInt(KEY_BATTLE_REMAINDER_TURN, value); }
	}

	/// <summary>
	/// ユーザーID取得処理
	/// </summary>
	public static string UserId
	{
		// Returned exactly as stored, or the default when absent.
		get{ return ObscuredPrefs.GetString(KEY_USER_ID, DEF_USER_ID); }
		set{ ObscuredPrefs.SetString(KEY_USER_ID, value); }
	}

	/// <summary>
	/// ユーザー名取得処理
	/// </summary>
	public static string UserName
	{
		get{ return ObscuredPrefs.GetString(KEY_USER_NAME, DEF_USER_NAME); }
		set{ ObscuredPrefs.SetString(KEY_USER_NAME, value); }
	}

	/// <summary>
	/// PV-ID取得処理
	/// </summary>
	public static string PvId
	{
		// String stored without any check.
		get{ return ObscuredPrefs.GetString(KEY_PV_ID, DEF_PV_ID); }
		set{ ObscuredPrefs.SetString(KEY_PV_ID, value); }
	}

	/// <summary>
	/// 申請済みのパスワードバージョン取得処理
	/// </summary>
	public static int SubmitPvDataVersion
	{
		// Plain int version, default 0.
		get{ return ObscuredPrefs.GetInt(KEY_SUBMIT_PV_DATA_VERSION, DEF_SUBMIT_PV_DATA_VERSION); }
		set{ ObscuredPrefs.SetInt(KEY_SUBMIT_PV_DATA_VERSION, value); }
	}

	/// <summary>
	/// データ引き継ぎ済み取得処理
	/// </summary>
	public static bool IsDataTakeover
	{
		// Bool via 1/0; DataBox does not copy this value.
		get{ return (ObscuredPrefs.GetInt(KEY_IS_DATA_TAKEOVER, DEF_IS_DATA_TAKEOVER) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_IS_DATA_TAKEOVER, (value)? 1 : 0); }
	}

	/// <summary>
	/// おまけシナリオ１のフラグ
	/// </summary>
	public static int OmakeScenarioFlg1
	{
		// The two scenario values are ints, while OmakeDungeonFlg is a 1/0 bool.
		get{ return ObscuredPrefs.GetInt(KEY_OMAKE_SCENARIO_FLG_1, DEF_OMAKE_SCENARIO_FLG_1); }
		set{ ObscuredPrefs.SetInt(KEY_OMAKE_SCENARIO_FLG_1, value); }
	}

	/// <summary>
	/// おまけシナリオ２のフラグ
	/// </summary>
	public static int OmakeScenarioFlg2
	{
		get{ return ObscuredPrefs.GetInt(KEY_OMAKE_SCENARIO_FLG_2, DEF_OMAKE_SCENARIO_FLG_2); }
		set{ ObscuredPrefs.SetInt(KEY_OMAKE_SCENARIO_FLG_2, value); }
	}

	/// <summary>
	/// おまけダンジョンのフラグ
	/// </summary>
	public static bool OmakeDungeonFlg
	{
		// Bool pattern, default false.
		get{ return (ObscuredPrefs.GetInt(KEY_OMAKE_DUNGEON_FLG, DEF_OMAKE_DUNGEON_FLG) == 1)? true : false; }
		set{ ObscuredPrefs.SetInt(KEY_OMAKE_DUNGEON_FLG, (value)? 1 : 0); }
	}

	//================================================================================
	// Class
	//================================================================================

	[System.Serializable]
	public class DataBox
	{
		//================================================================================
		// Parameter
		//================================================================================
		private int DatabaseVersion;		//データベースバージョン
		
		/// <summary>
		/// Each field mirrors the UserData property of the same name and type, and DataToBox and
		/// BoxToData copy them one-to-one.
		/// </summary>
		private int PurchaseTableVersion;	//課金テーブルバージョン

		/// <summary>
		/// Gold and experience are held as plain longs here, so a snapshot carries values already
		/// parsed, including long.MaxValue from a failed parse.
		/// </summary>
		private long HaveGold;			//所持金
        /// <summary>
        /// Paid gold balance, copied alongside the total so purchases and spending stay consistent
        /// after a restore.
        /// </summary>
        private long GoldBalance;
        /// <summary>
        /// Previous gold is copied too, so after BoxToData a rollback returns to the snapshot's
        /// previous value rather than the one on the device.
        /// </summary>
        private long PrevHaveGold;		//前回の所持金
		private long HaveExp;			//所持経験値
        private long HaveMedal;          //クリアメダル(課金ではない)
        private long HaveOmakePoint;	//所持おまけPoint
		private long PrevHaveExp;		//前回の所持Exp

		private int ExtensionPartyNum;	//拡張パーティ数
		private string LastLoginDate;	//最終ログイン日
		/// <summary>
		/// The enum is held directly, not as its stored int.
		/// </summary>
		private ANIMATION_SPEED BattleSpeed;	//戦闘の速さ

		private int LeftDungeonId;		//挑戦ダンジョンID

		private string LeftParameterString;		//1週間放置パラメータ

		private bool EnableBgmFlg;		//BGMフラグ
		private bool EnableSoundFlg;	//SEフラグ

		private int UseLanguage;		//言語
		private bool DungeonListSortFlg;		//ダンジョンリストソートフラグ
		private bool OpeningFlg;		//オープニング閲覧フラグ
		private bool GameClearFlg;		//ゲームクリアフラグ			
		private bool OmakeEpilogue1Flg;		//おまけエピローグ1開放フラグ
		private bool OmakeEpilogue2Flg;		//おまけエピローグ2開放フラグ

		private bool CharaMakeSceneAlreadyNoticeFlg;	//パーティ作成画面初回通知済みフラグ
		private bool EnemyStatusSceneAlreadyNoticeFlg;	//モンスター図鑑初回通知済みフラグ

		private bool LevelUpActionAlreadyNoticeFlg;		//レベルアップ初回通知済みフラグ
		private bool SkillLearnActionAlreadyNoticeFlg;	// スキル取得初回通知済みフラグ

		private bool ReviewAlreadyNoticeFlg;	//レビュー用ダイアログ通知済みフラグ
		private bool ElizaAlreadyNoticeFlg;		//エリザ酒場通知済みフラグ		
		private bool GameClearAlreadyNoticeFlg;	//ゲームクリア通知済みフラグ

		private bool GameClearAlreadyPostFlg;	//本番クリアポスト済みフラグ
		private bool ElizaClearAlreadyPostFlg;	//エリザ酒場クリアポスト済みフラグ
		private bool OmakeClearAlreadyPostFlg;	//おまけポスト済みフラグ
		private int AutoSellingRank;	//自動売却レアリティ設定

		private int BattleNowFlg;				//戦闘中状態
		private int BattleDungeonId;			//挑戦しているダンジョンID
		private int BattleFloorNum;				//挑戦しているフロア

		private bool BattleIsRaid;				//レイド戦か
		private bool BattleIsSuccessCampTrap;	//宝箱を見破っているか
		private bool BattleIsPanic;				//戦闘エスケープか

		private int BattleActionSetNum;			//行動する作戦内容インデックス
		private int BattleActionTurnNum;		//行動するターン
		private int BattleActionTimingNum;		//行動するタイミング
		private int BattleTeamCorsorIndexNum;	//戦闘中のカーソル

		private int BattleActionOrderFlg;		//行動順固定状態

		private int BattleRestableNum;			//ダンジョン内で休める回数

		private int BattleGetExp;				//獲得経験値
		private string BattleGetItemIds;		//獲得アイテムのID群
		private string BattleGetItemLevels;		//獲得アイテムのレベル群

		private int BattleTeamCorsorParty;			//戦闘中のカーソルパーティ
		private int BattleTeamCorsorEnemy;			//戦闘中のカーソルエネミー

		private int BattleRemainderTurn;				//戦闘中の残り戦闘ターン

		private string UserId;				//ユーザーID
		private string UserName;			//ユーザー名
		private string PvId;		//パスワード番号
		private int SubmitPvDataVersion;	//申請済みのパスワードバージョン

		private int OmakeScenarioFlg1;		//おまけシナリオ１のフラグ
		private int OmakeScenarioFlg2;		//おまけシナリオ２のフラグ
		private bool OmakeDungeonFlg;		//おまけダンジョンのフラグ

		/// <summary>
		/// Neither DataToBox nor BoxToData touches this array, so it stays null after GetBox unless
		/// a caller assigns it.
		/// </summary>
		public byte[] mDbData;	//UserDatabase

		//================================================================================
		// Get/Set
		//================================================================================

		private DataBox(){}

		/// <summary>
		/// セーブデータ作成
		/// </summary>
		public static DataBox GetBox()
		{
			// The constructor is private, so every box starts from this method and is filled from
			// the current stored values.
			DataBox save = new DataBox();
			// The fields are populated before the box is returned, so a caller never sees an empty
			// snapshot.
			save.DataToBox();
			
			return save;
		}

		//================================================================================
		// Operator
		//================================================================================

		/// <summary>
		/// データ→データボックス
		/// </summary>
		private void DataToBox()
		{
			// IsUpdatingDatabase, LeftStateFlg, FinishLeftDate, BgmVolume, SoundVolume and
			// IsDataTakeover are not copied, so BoxToData leaves those keys as they are on the
			// device.
			DatabaseVersion = UserData.DatabaseVersion;
			
			PurchaseTableVersion = UserData.PurchaseTableVersion;
			
			// Reads the private properties directly; a malformed GoldBalance string throws here
			// and stops the snapshot.
			HaveGold = UserData.HaveGold;
			GoldBalance = UserData.GoldBalance;
			PrevHaveGold = UserData.PrevHaveGold;
			HaveExp = UserData.HaveExp;
			PrevHaveExp = UserData.PrevHaveExp;
			HaveMedal = UserData.HaveMedal;
			HaveOmakePoint = UserData.HaveOmakePoint;
			ExtensionPartyNum = UserData.ExtensionPartyNum;
			LastLoginDate = UserData.LastLoginDate;
			BattleSpeed = UserData.BattleSpeed;
			LeftDungeonId = UserData.LeftDungeonId;
			LeftParameterString = UserData.LeftParameterString;
			EnableBgmFlg = UserData.EnableBgmFlg;
			EnableSoundFlg = UserData.EnableSoundFlg;
			UseLanguage = UserData.UseLanguage;
			DungeonListSortFlg = UserData.DungeonListSortFlg;
			OpeningFlg = UserData.OpeningFlg;
			GameClearFlg = UserData.GameClearFlg;

			OmakeEpilogue1Flg = UserData.OmakeEpilogue1Flg;
			OmakeEpilogue2Flg = UserData.OmakeEpilogue2Flg;

			CharaMakeSceneAlreadyNoticeFlg = UserData.CharaMakeSceneAlreadyNoticeFlg;
			EnemyStatusSceneAlreadyNoticeFlg = UserData.EnemyStatusSceneAlreadyNoticeFlg;
			LevelUpActionAlreadyNoticeFlg = UserData.LevelUpActionAlreadyNoticeFlg;
			SkillLearnActionAlreadyNoticeFlg = UserData.SkillLearnActionAlreadyNoticeFlg;
			ReviewAlreadyNoticeFlg = UserData.ReviewAlreadyNoticeFlg;
			ElizaAlreadyNoticeFlg = UserData.ElizaAlreadyNoticeFlg;
			GameClearAlreadyNoticeFlg = UserData.GameClearAlreadyNoticeFlg;
			GameClearAlreadyPostFlg = UserData.GameClearAlreadyPostFlg;
			ElizaClearAlreadyPostFlg = UserData.ElizaClearAlreadyPostFlg;
			OmakeClearAlreadyPostFlg = UserData.OmakeClearAlreadyPostFlg;
			AutoSellingRank = UserData.AutoSellingRank;

			// Battle state is captured as raw values, without checks.
			BattleNowFlg = UserData.BattleNowFlg;
			BattleDungeonId = UserData.BattleDungeonId;
			BattleFloorNum = UserData.BattleFloorNum;
			BattleIsRaid = UserData.BattleIsRaid;
			BattleIsSuccessCampTrap = UserData.BattleIsSuccessCampTrap;
			BattleIsPanic = UserData.BattleIsPanic;
			BattleActionSetNum = UserData.BattleActionSetNum;
			BattleActionTurnNum = UserData.BattleActionTurnNum;
			BattleActionTimingNum = UserData.BattleActionTimingNum;
			BattleTeamCorsorIndexNum = UserData.BattleTeamCorsorIndexNum;
			BattleActionOrderFlg = UserData.BattleActionOrderFlg;
			BattleRestableNum = UserData.BattleRestableNum;
			BattleGetExp = UserData.BattleGetExp;
			BattleGetItemIds = UserData.BattleGetItemIds;
			BattleGetItemLevels = UserData.BattleGetItemLevels;
			BattleTeamCorsorParty = UserData.BattleTeamCorsorParty;
			BattleTeamCorsorEnemy = UserData.BattleTeamCorsorEnemy;
			BattleRemainderTurn = UserData.BattleRemainderTurn;
			// Identity strings are copied by reference; strings are immutable, so later property
			// writes do not change the box.
			UserId = UserData.UserId;
			UserName = UserData.UserName;
			PvId = UserData.PvId;
			SubmitPvDataVersion = UserData.SubmitPvDataVersion;
			OmakeScenarioFlg1 = UserData.OmakeScenarioFlg1;
			OmakeScenarioFlg2 = UserData.OmakeScenarioFlg2;
			OmakeDungeonFlg = UserData.OmakeDungeonFlg;
		}

		/// <summary>
		/// データボックス→データ
		/// </summary>
		public void BoxToData()
		{
			// Writes each field back through the same setters; ObscuredPrefs stores them one at a
			// time, and nothing is flushed until the Save at the end.
			UserData.DatabaseVersion = DatabaseVersion;
			
			UserData.PurchaseTableVersion = PurchaseTableVersion;

			// These writes bypass SetGold and SetExp, so no clamping applies and the PREV values
			// come straight from the box; CheckAndRollbackIfNeeded* are the methods here that
			// detect an out-of-range result.
			UserData.HaveGold = HaveGold;
			UserData.GoldBalance = GoldBalance;
			UserData.PrevHaveGold = PrevHaveGold;
			UserData.HaveExp = HaveExp;
			UserData.PrevHaveExp = PrevHaveExp;
			UserData.HaveMedal = HaveMedal;
			UserData.HaveOmakePoint = HaveOmakePoint;
			UserData.ExtensionPartyNum = ExtensionPartyNum;
			UserData.LastLoginDate = LastLoginDate;
			UserData.BattleSpeed = BattleSpeed;
			UserData.LeftDungeonId = LeftDungeonId;
			UserData.LeftParameterString = LeftParameterString;
			UserData.EnableBgmFlg = EnableBgmFlg;
			UserData.EnableSoundFlg = EnableSoundFlg;
			UserData.UseLanguage = UseLanguage;
			UserData.DungeonListSortFlg = DungeonListSortFlg;
			UserData.OpeningFlg = OpeningFlg;
			UserData.GameClearFlg = GameClearFlg;

			UserData.OmakeEpilogue1Flg = OmakeEpilogue1Flg;
			UserData.OmakeEpilogue2Flg = OmakeEpilogue2Flg;

			// Notice and post flags are restored as saved, so a restored box can bring back
			// dialogs already shown on this device or hide ones not yet shown.
			UserData.CharaMakeSceneAlreadyNoticeFlg = CharaMakeSceneAlreadyNoticeFlg;
			UserData.EnemyStatusSceneAlreadyNoticeFlg = EnemyStatusSceneAlreadyNoticeFlg;

			UserData.LevelUpActionAlreadyNoticeFlg = LevelUpActionAlreadyNoticeFlg;
			UserData.SkillLearnActionAlreadyNoticeFlg = SkillLearnActionAlreadyNoticeFlg;
			UserData.ReviewAlreadyNoticeFlg = ReviewAlreadyNoticeFlg;
			UserData.ElizaAlreadyNoticeFlg = ElizaAlreadyNoticeFlg;
			UserData.GameClearAlreadyNoticeFlg = GameClearAlreadyNoticeFlg;

			UserData.GameClearAlreadyPostFlg = GameClearAlreadyPostFlg;
			UserData.ElizaClearAlreadyPostFlg = ElizaClearAlreadyPostFlg;
			UserData.OmakeClearAlreadyPostFlg = OmakeClearAlreadyPostFlg;
			
			UserData.AutoSellingRank = AutoSellingRank;

			// Battle state comes back as a whole, including cursors, gains and remaining turns.
			UserData.BattleNowFlg = BattleNowFlg;
			UserData.BattleDungeonId = BattleDungeonId;
			UserData.BattleFloorNum = BattleFloorNum;
			UserData.BattleIsRaid = BattleIsRaid;
			UserData.BattleIsSuccessCampTrap = BattleIsSuccessCampTrap;
			UserData.BattleIsPanic = BattleIsPanic;
			UserData.BattleActionSetNum = BattleActionSetNum;
			UserData.BattleActionTurnNum = BattleActionTurnNum;
			UserData.BattleActionTimingNum = BattleActionTimingNum;
			UserData.BattleTeamCorsorIndexNum = BattleTeamCorsorIndexNum;
			UserData.BattleActionOrderFlg = BattleActionOrderFlg;
			UserData.BattleRestableNum = BattleRestableNum;
			UserData.BattleGetExp = BattleGetExp;
			UserData.BattleGetItemIds = BattleGetItemIds;
			UserData.BattleGetItemLevels = BattleGetItemLevels;
			UserData.BattleTeamCorsorParty = BattleTeamCorsorParty;
			UserData.BattleTeamCorsorEnemy = BattleTeamCorsorEnemy;
			UserData.BattleRemainderTurn = BattleRemainderTurn;
			UserData.UserId = UserId;
			UserData.UserName = UserName;
			UserData.PvId = PvId;
			UserData.SubmitPvDataVersion = SubmitPvDataVersion;
			UserData.OmakeScenarioFlg1 = OmakeScenarioFlg1;
			UserData.OmakeScenarioFlg2 = OmakeScenarioFlg2;
			// This is the last assignment before the single Save call, which flushes every write
			// above together.
			UserData.OmakeDungeonFlg = OmakeDungeonFlg;

			//セーブ実行
			Save();
		}

	}
	
	/// <summary>
	/// Passed to HttpManager.GetAsciiData for the buy and use reports; both callbacks have empty
	/// bodies, so any reply is discarded.
	/// </summary>
	private class IHttpManagerListener : HttpManagerListener
	{
		/// <summary>
		/// Set to true by AddGoldToBuy and false by UseGold.
		/// </summary>
		private bool isBuy;
		public IHttpManagerListener(bool isBuy)
		{
			this.isBuy = isBuy;
		}
		/// <summary>
		/// Empty handlers: the request is sent, and its result has no effect on local data.
		/// </summary>
		public void OnHttpGetAsciiData(string data){}
		public void OnHttpGetBinaryData(byte[] data){}
	}
}

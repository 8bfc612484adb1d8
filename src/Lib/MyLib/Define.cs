/*
 * Collects the game's shared constants in one static class: scene names, server endpoints built
 * from an environment-configurable base, serializer file names and settings, resource paths for
 * music and sound effects, text fragments, database IDs, balance numbers, name tables and two
 * enums. Most entries are compile-time constants. The server endpoints, the debug flag and the
 * arrays are static readonly, because they are computed at startup or are reference types. Other
 * code depends on the fragments here; for example, StringUtil splits and joins numbers on the
 * period constants.
 */
using System;

namespace MyLib {
	/// <summary>
	/// ゲーム全体で使う定数
	/// </summary>
	public static class Define {

		/// <summary>
		/// デバッグ
		/// </summary>
		public static readonly bool DEBUG = false;

		// シーン名（コントローラ名からControllerを除いたもの）
		public const string SCENE_TITLE = "Title";
		/// <summary>
		/// These are plain strings with no compile-time link to the scenes themselves, so a rename
		/// on either side must be mirrored here by hand.
		/// </summary>
		public const string SCENE_PROLOGUE = "Prologue";
		public const string SCENE_EPILOGUE = "Epilogue";
		public const string SCENE_OMAKE_EPILOGUE1 = "OmakeEpilogue1";
		public const string SCENE_OMAKE_EPILOGUE2 = "OmakeEpilogue2";
		public const string SCENE_MENU_MAIN = "MenuMain";
		public const string SCENE_MENU_ADAS_PUB = "MenuAdasPub";
		public const string SCENE_MENU_ADAS_PUB_CHARA_MAKE = "MenuAdasPubCharaMake";
		public const string SCENE_MENU_ADAS_PUB_FARWELL = "MenuAdasPubFarwell";
		public const string SCENE_MENU_ADAS_PUB_TACTICS = "MenuAdasPubTactics";
		public const string SCENE_MENU_GAME_HALL_MEDAL_SHOP = "MenuGameHallMedalShop";
		public const string SCENE_MENU_GAME_HALL_USER_BATTLE = "MenuGameHallUserBattle";
		public const string SCENE_MENU_LIGHT_TEMPLE = "MenuLightTemple";
		public const string SCENE_MENU_LIGHT_TEMPLE_RESURRECTION = "MenuLightTempleResurrection";
		public const string SCENE_MENU_LIGHT_TEMPLE_SACRIFICE = "MenuLightTempleSacrifice";
		public const string SCENE_MENU_TOWN_GATE = "MenuTownGate";
		public const string SCENE_MENU_TOWN_GATE_BEGINNER_DUNGEON_SELECT = "MenuTownGateBeginnerDungeonSelect";
		public const string SCENE_MENU_TOWN_GATE_NORMAL_DUNGEON_SELECT = "MenuTownGateNormalDungeonSelect";
		public const string SCENE_MENU_UNICE_STORE = "MenuUniceStore";
		public const string SCENE_MENU_UNICE_STORE_BUY_ITEM = "MenuUniceStoreBuyItem";
		public const string SCENE_MENU_UNICE_STORE_BUY_RARE_ITEM = "MenuUniceStoreBuyRareItem";
		public const string SCENE_MENU_UNICE_STORE_ITEM_GACHA = "MenuUniceStoreItemGacha";
		public const string SCENE_MENU_UNICE_STORE_SELL_ITEM = "MenuUniceStoreSellItem";
		public const string SCENE_GLOBAL_MENU_ITEM = "GlobalMenuItem";
		public const string SCENE_GLOBAL_MENU_SETTINGS = "GlobalMenuSettings";
		public const string SCENE_GLOBAL_MENU_SETTINGS_HELP = "GlobalMenuSettingsHelp";
		public const string SCENE_GLOBAL_MENU_SETTINGS_SELECT_LANGUAGE = "GlobalMenuSettingsSelectLanguage";
		public const string SCENE_GLOBAL_MENU_SHOP = "GlobalMenuShop";
		public const string SCENE_GLOBAL_MENU_STATUS = "GlobalMenuStatus";
		public const string SCENE_GLOBAL_MENU_STATUS_DETAIL = "GlobalMenuStatusDetail";
		public const string SCENE_GLOBAL_MENU_STATUS_DETAIL_CANGE_EQUIP = "GlobalMenuStatusDetailChangeEquip";
		public const string SCENE_GLOBAL_MENU_STATUS_DETAIL_SKILL_SET = "GlobalMenuStatusDetailSkillSet";
		public const string SCENE_GLOBAL_MENU_STATUS_DETAIL_SKILL_SET_LEARN = "GlobalMenuStatusDetailSkillSetLearn";
		public const string SCENE_GLOBAL_MENU_TACTICS = "GlobalMenuTactics";
		public const string SCENE_GLOBAL_MENU_TACTICS_ENEMYS_BOOK = "GlobalMenuTacticsEnemysBook";
		public const string SCENE_GLOBAL_MENU_TACTICS_ENEMYS_BOOK_DETAIL = "GlobalMenuTacticsEnemysBookDetail";
		public const string SCENE_QUEST_BATTLE = "QuestBattle";
		public const string SCENE_QUEST_BATTLE_REST = "QuestBattleRest";
		public const string SCENE_OMAKE_BATTLE = "OmakeBattle";
		public const string SCENE_PV_BATTLE = "PvBattle";

		// サーバURL（ベースは環境設定GAME_SERVER_URL）
		static readonly string SERVER_URL_BASE = (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/").TrimEnd('/') + "/";
		/// <summary>
		/// SERVER_URL_BASE, declared just above, must stay before each field that uses it, because
		/// static initializers run in textual order. A field read before its initializer is still
		/// null, and concatenation treats null as empty, so these would become bare relative paths.
		/// The base falls back to a local default when GAME_SERVER_URL is unset. TrimEnd followed
		/// by one appended slash leaves exactly one slash, so a base given with or without a
		/// trailing slash yields the same endpoints.
		/// </summary>
		public static readonly string SERVER_URL_GET_USER_ID_FORMAT = SERVER_URL_BASE + "user/id?name={0}&pass={1}";
		public static readonly string SERVER_URL_GET_USER_INFO_FORMAT = SERVER_URL_BASE + "user/info?uid={0}";
		public static readonly string SERVER_URL_UPDATE_USERNAME_FORMAT = SERVER_URL_BASE + "user/rename?uid={0}&name={1}";
		/// <summary>
		/// This and other fields without FORMAT in their names still carry {n} placeholders, so
		/// they also need formatting before use.
		/// </summary>
		public static readonly string SERVER_URL_POST_GAME_DATA_FLG = SERVER_URL_BASE + "flag?uid={0}&flg={1}";
		public static readonly string SERVER_URL_GET_COMPENSATION = SERVER_URL_BASE + "compensation?uid={0}";
		/// <summary>
		/// Ends with an open balance= parameter; the value is appended directly rather than filled
		/// into a placeholder.
		/// </summary>
		public static readonly string SERVER_URL_HISTORY_COIN_BUY = SERVER_URL_BASE + "coin/buy?balance=";
		public static readonly string SERVER_URL_HISTORY_COIN_USE = SERVER_URL_BASE + "coin/use?balance=";
		public static readonly string SERVER_URL_POST_PVDATA = SERVER_URL_BASE + "pv/upload";
		public static readonly string SERVER_URL_POST_SURRENDER_ONESELF = SERVER_URL_BASE + "pv/surrender";
		public static readonly string SERVER_URL_GET_PVDATA_FORMAT = SERVER_URL_BASE + "pv/data?uid={0}&version={1}&pvid={2}";
		public static readonly string SERVER_URL_PUSH_PV_RESULT_FORMAT = SERVER_URL_BASE + "pv/result?uid={0}&pvid={1}&result={2}";
		public static readonly string SERVER_URL_USER_REPORT_FORMAT = SERVER_URL_BASE + "report?uid={0}&pvid={1}&kind={2}";
		public static readonly string SERVER_URL_RANKING_RATING = SERVER_URL_BASE + "pv/ranking";
		public static readonly string SERVER_URL_GET_MY_PVRANK_FORMAT = SERVER_URL_BASE + "pv/myrank?uid={0}";
		public static readonly string SERVER_URL_GET_MY_PVRECORD_FORMAT = SERVER_URL_BASE + "pv/myrecord?uid={0}";
		public static readonly string SERVER_URL_POST_DATA_TAKEOVER_ID = SERVER_URL_BASE + "takeover?uid={0}&flg={1}";
		public static readonly string SERVER_URL_POST_GAMEDATA = SERVER_URL_BASE + "takeover/upload";
		public static readonly string SERVER_URL_GET_GAMEDATA = SERVER_URL_BASE + "takeover/data?uid={0}";
		public static readonly string SERVER_URL_GET_DATE = SERVER_URL_BASE + "date";
		public static readonly string SERVER_URL_GET_PV_REWARD_FORMAT = SERVER_URL_BASE + "pv/reward?uid={0}";

		// ブラウザで開くURL
		public const string APP_STORE_URL = "https://example.com/app";
		public const string LAW_1_URL = "https://example.com/app/terms";
		public const string LAW_2_URL = "https://example.com/app/privacy";

		// データシリアライザ
		public const string FILE_NAME_OF_SEND_PVDATA = "sendpvdata";
		/// <summary>
		/// Send and receive copies of each payload use separate file names, and received game data
		/// has two distinct names.
		/// </summary>
		public const string FILE_NAME_OF_RECV_PVDATA = "recvpvdata";
		public const string FILE_NAME_OF_SEND_GAMEDATA = "sendgamedata";
		public const string FILE_NAME_OF_RECV_GAMEDATA_1 = "recvgamedata1";
		public const string FILE_NAME_OF_RECV_GAMEDATA_2 = "recvgamedata2";
		public const string ENCRYPTION_KEY_OF_DATA_SERIALIZER = "k3Fz8QwN2pLx7VtR5mYc1HsD9gJb4AeU";
		public const string ENCRYPTION_IV_OF_DATA_SERIALIZER = "r6Tn2WqZ8vKd4MxP";

		// BGM
		public const string BGM_GAME_TITLE = "Sounds/Bgm/title";
		public const string BGM_TOWN = "Sounds/Bgm/town";
		public const string BGM_BATTLE = "Sounds/Bgm/battle";
		public const string BGM_BATTLE_2 = "Sounds/Bgm/battle2";
		public const string BGM_BATTLE_3 = "Sounds/Bgm/battle3";
		public const string BGM_REST = "Sounds/Bgm/rest";
		public const string BGM_GAME_CLEAR = "Sounds/Bgm/gameclear";
		public const string BGM_OMAKE_EPILOGUE = "Sounds/Bgm/omakeepilogue";

		// 効果音
		public const string SOUND_BUTTON = "Sounds/Se/button";
		public const string SOUND_CANCEL = "Sounds/Se/cancel";
		public const string SOUND_DECISION = "Sounds/Se/decision";
		public const string SOUND_FAILED = "Sounds/Se/failed";
		public const string SOUND_FANFARE = "Sounds/Se/fanfare";
		public const string SOUND_LOCK = "Sounds/Se/lock";
		public const string SOUND_WALK = "Sounds/Se/walk";
		public const string SOUND_TREASURE = "Sounds/Se/treasure";
		public const string SOUND_ITEMDROP = "Sounds/Se/itemdrop";
		public const string SOUND_SACRIFICE = "Sounds/Se/sacrifice";
		public const string SOUND_DEAD = "Sounds/Se/dead";
		public const string SOUND_COUNTER = "Sounds/Se/counter";
		public const string SOUND_HEAL_1 = "Sounds/Se/heal1";
		public const string SOUND_ATTACK_PHY = "Sounds/Se/attackphy";
		public const string SOUND_ATTACK_FIRE = "Sounds/Se/attackfire";
		public const string SOUND_ATTACK_WATER = "Sounds/Se/attackwater";
		public const string SOUND_ATTACK_THUNDER = "Sounds/Se/attackthunder";
		public const string SOUND_ATTACK_WIND = "Sounds/Se/attackwind";
		public const string SOUND_ATTACK_EARTH = "Sounds/Se/attackearth";
		public const string SOUND_ATTACK_LIGHT = "Sounds/Se/attacklight";
		public const string SOUND_ATTACK_DARK = "Sounds/Se/attackdark";

		// 文字
		public const string SPACE = " ";
		public const string HYPHEN = "-";
		public const string COLON = ":";
		public const string PERIOD = ".";
		/// <summary>
		/// The char form suits String.Split(char). StringUtil splits on CHAR_PERIOD and joins with
		/// PERIOD, so both must stay the same character or a round trip breaks.
		/// </summary>
		public const char CHAR_PERIOD = '.';
		public const string PLUS = "+";
		public const string PERCENT = "%";
		public const string SLASH = "/";
		/// <summary>
		/// StringUtil.CountLine counts occurrences of this to get line counts, so text with \r\n
		/// line ends still counts correctly, but a lone \r is not seen as a break.
		/// </summary>
		public const string ENTER = "\n";
		public const char CHAR_ENTER = '\n';
		/// <summary>
		/// Two characters, a backslash followed by n, not a newline: it matches an escaped newline
		/// written literally in text, while ENTER is the real line break.
		/// </summary>
		public const string ENTER_IN_STRING = "\\n";
		public const string TAB_SPACE = "\t";
		public const char CHAR_TAB_SPACE = '\t';
		public const string TAB_SPACE_IN_STRING = "\\t";
		public const string SQUARE_BRACKET_OPEN = "[";
		public const string SQUARE_BRACKET_CLOSE = "]";
		/// <summary>
		/// Full-width characters, distinct from the ASCII COLON above.
		/// </summary>
		public const string _2BYTE_COLON = "：";
		public const string _2BYTE_CROSS = "×";
		public const string _2BYTE_RIGHT_ARROW = "→";
		public const string LEVEL = "Lv";
		public const string LAVEL_EXP = "EXP";
		public const string LAVEL_SC = "SC";
		public const string SOULPOINT = "SP";
		/// <summary>
		/// This can be const only because APP_STORE_URL is const. The leading space lets it be
		/// appended straight after other text, as HASH_TAG also does.
		/// </summary>
		public const string SHARE_TEXT = " " + APP_STORE_URL;
		public const string HASH_TAG = " #RPG";

		// 画面
		public const float SCREEN_HEIGHT = 1136f;

		// DBのID
		public const int DB_RACE_ID_HUMAN = 1;
		/// <summary>
		/// Values are not contiguous (race IDs jump from 2 to 6), so these sets cannot be treated
		/// as a dense range or array index.
		/// </summary>
		public const int DB_RACE_ID_FAIRY = 2;
		public const int DB_RACE_ID_HOMUNCULUS = 6;
		public const int DB_RACE_ID_ANTIQUE = 7;
		public const int DB_RACE_ID_ELIZA = 8;
		public const int DB_JOB_ID_WARRIOR = 1;
		public const int DB_JOB_ID_WIZARD = 2;
		public const int DB_JOB_ID_PRIEST = 3;
		public const int DB_JOB_ID_PRIEST_WARRIOR = 4;
		public const int DB_JOB_ID_ELIZA = 10;
		public const int DB_SEX_ID_MALE = 0;
		public const int DB_SEX_ID_FEMALE = 1;
		public const int DB_DAMAGE_KIND_ID_PHYSICS = 0;
		public const int DB_DAMAGE_KIND_ID_MAGIC = 1;
		public const int DB_DAMAGE_KIND_ID_HEAL = 2;
		public const int DB_DAMAGE_KIND_ID_HEAL_MAGIC = 3;
		public const int DB_OTHER_ITEM_KIND_FLG = 99;
		public const int DB_ITEM_SKILL_ID_BASE = 4001;
		public const int DB_SPECIAL_ITEM_ID_CAMP_SET = 1201;
		public const int DB_SPECIAL_ITEM_ID_REFINE_STONE = 1202;
		public const int DB_SPECIAL_ITEM_ID_REFINE_OIL = 1203;
		public const int DB_SPECIAL_ITEM_ID_LOTTERY_CARD = 1204;
		public const int DB_SPECIAL_ITEM_ID_SACRIFICE_DOLL = 1205;
		/// <summary>
		/// These two IDs sit outside the 12xx range the other special items use, so membership
		/// cannot be inferred from the numeric range.
		/// </summary>
		public const int DB_SPECIAL_ITEM_ID_SPEED_BOOSTER = 306;
		public const int DB_SPECIAL_ITEM_ID_TIME_COMPRESSOR = 307;
		public const int DB_SPECIAL_ITEM_ID_CLEAR_MARK = 1208;
		public const int DB_SPECIAL_ITEM_ID_ELIZA = 1209;
		public const int DB_SPECIAL_PARTY_CAPTURE_ID_ELIZA = 1;

		// 特殊スキル（SkillMasterのID）
		public const int SPECIAL_SKILL_2 = 2002;
		/// <summary>
		/// Each name's number is the ID minus 2000, for example SPECIAL_SKILL_16 is 2016.
		/// </summary>
		public const int SPECIAL_SKILL_6 = 2006;
		public const int SPECIAL_SKILL_7 = 2007;
		public const int SPECIAL_SKILL_8 = 2008;
		public const int SPECIAL_SKILL_9 = 2009;
		public const int SPECIAL_SKILL_11 = 2011;
		public const int SPECIAL_SKILL_12 = 2012;
		public const int SPECIAL_SKILL_13 = 2013;
		public const int SPECIAL_SKILL_16 = 2016;
		public const int SPECIAL_SKILL_17 = 2017;
		public const int SPECIAL_SKILL_18 = 2018;

		// 装備制限
		public static readonly int[] CANT_HEAVY_EQUIP_JOB_IDS = { DB_JOB_ID_WIZARD };
		/// <summary>
		/// readonly fixes only the array reference; elements of this and the other public arrays
		/// here stay writable at runtime.
		/// </summary>
		public static readonly int[] ONLY_LIGHT_EQUIP_PASSIVE_SKILL_IDS = { 3 };

		// パーティ
		public const int MAX_MEMBER = 10;
		public const int MAX_TACTICS = 5;
		public const int MAX_PARTY_EXTENSION = 5;
		/// <summary>
		/// Holds five entries, matching MAX_PARTY_EXTENSION, so valid indexes are 0 to 4.
		/// </summary>
		public static readonly int[] PARTY_EXTENSION_VAL_ARRAY = { 100, 200, 300, 400, 500 };

		// アイテム
		public const int MAX_ITEM_NUM = 99;
		/// <summary>
		/// Scales differ across this class: the float coefficients are fractions (0.5 is half),
		/// while the PERCENT_ values and RESURRECTION_SUCCESS_PROBABILITY are whole numbers out of
		/// 100.
		/// </summary>
		public const float ITEM_SELL_COEF = 0.5f;
		public const float ITEM_VALUE_LEVEL_COEF = 0.1f;
		public const float ITEM_VALUE_RANK_COEF = 100f;
		public const int PERCENT_FOR_ITEM_REFINE = 50;
		public const int PERCENT_FOR_ITEM_REFINE_WHEN_USE_STONE = 70;
		public const int PERCENT_FOR_ITEM_REFINE_WHEN_USE_OIL = 100;
		public const int PERCENT_FOR_ITEM_REFINE_SPECIAL_SKILL = 10;
		public const int DECREMENT_LEVEL_FOR_ITEM_REFINE_WHEN_USE_STONE = 1;

		// 価格
		public const long NORMAL_GACHA_VAL = 1000;
		/// <summary>
		/// Prices are long while counts are int. RARE_GACHA_TEN_VAL (900) is less than ten single
		/// rare draws (10 × 100 = 1000).
		/// </summary>
		public const long RARE_GACHA_VAL = 100;
		public const long RARE_GACHA_TEN_VAL = 900;
		public const int RARE_GACHA_LOTTERY_CARD_NUM = 10;
		public const long ENCHANT_ONLY_POINT_VAL = 100;
		public const long ENCHANT_REROLL_VAL = 50;
		public const long LOGIN_BONUS_VAL = 10;

		// その他
		public const int RESURRECTION_SUCCESS_PROBABILITY = 50;
		public const float RETURN_EXP_PER = 0.5f;

		// 名前候補
		public static readonly string[] NAME_TABLE_MALE_JAPANESE = { "タロウ", "ジロウ", "サブロウ", "ケンタ" };
		/// <summary>
		/// Each name table holds four entries.
		/// </summary>
		public static readonly string[] NAME_TABLE_FEMALE_JAPANESE = { "ハナコ", "サクラ", "ユキ", "アヤ" };
		public static readonly string[] NAME_TABLE_MALE_ENGLISH = { "Arthur", "Bruce", "Carl", "David" };
		public static readonly string[] NAME_TABLE_FEMALE_ENGLISH = { "Alice", "Betty", "Clara", "Diana" };

		/// <summary>
		/// 装備部位ID（ItemCaptureのequipmentPartsId）
		/// </summary>
		public enum EquipId {
			/// <summary>
			/// Values start at 1 and are set explicitly, so reordering members keeps each number.
			/// </summary>
			WEAPON = 1,
			SHIELD = 2,
			BODY = 3,
			HEAD = 4,
			ASSESSORIE = 5,
		}

		/// <summary>
		/// 言語（TextManager.LANGUAGEと同じ値）
		/// </summary>
		public enum LanguageType {
			ENGLISH = 0,
			KOREAN = 1,
			JAPANESE = 2,
			CHINESE = 3,
		}
	}
}

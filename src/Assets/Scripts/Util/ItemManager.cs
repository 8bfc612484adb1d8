/// <summary>
/// アイテムの種類の定義
/// </summary>
public static class ItemManager {

	/// <summary>
	/// エンチャントの種類（EnchantMasterのID）
	/// IDの範囲ごとの効果値はStatusUtil.GetEnchantsLevelRangeを参照
	/// </summary>
	public enum EnchantKind {
		/// <summary>
		/// Zero is not a real enchant, since real kinds start at 1.
		/// </summary>
		NONE = 0,

		// 攻撃、防御、魔撃、魔防（～100）
		PLUS_STR = 1,
		PLUS_VIT = 2,
		PLUS_INT = 3,
		PLUS_AGI = 4,
		PLUS_DEX = 5,
		/// <summary>
		/// This block uses only IDs 1 to 6 of its range up to 100.
		/// </summary>
		PLUS_LUK = 6,

		// 命中、回避、CT、魔CT、魔回避（～200）
		PLUS_HIT_RATE = 101,
		PLUS_AVOID_RATE = 102,
		PLUS_COUNTER_RATE = 103,
		PLUS_MAGIC_COUNTER_RATE = 104,
		/// <summary>
		/// IDs 101 to 105; the next group starts a new hundred at 201.
		/// </summary>
		PLUS_MAGIC_AVOID_RATE = 105,

		// クリ率（～300）
		PLUS_CRITICAL_RATE = 201,

		// HP
		PLUS_HP = 301,

		// 属性結界、状態異常結界（～400）
		PLUS_FIRE_RES = 302,
		PLUS_WATER_RES = 303,
		PLUS_THUNDER_RES = 304,
		PLUS_WIND_RES = 305,
		PLUS_EARTH_RES = 306,
		PLUS_LIGHT_RES = 307,
		PLUS_DARK_RES = 308,
		PLUS_POISON_RES = 309,
		PLUS_PARALYSIS_RES = 310,
		PLUS_BLIND_RES = 311,
		PLUS_SLEEP_RES = 312,
		PLUS_PANIC_RES = 313,
		PLUS_SILENT_RES = 314,
		/// <summary>
		/// Seven element resistances (302–308) come before seven status resistances (309–315), and
		/// all of them share the range above 300 with PLUS_HP.
		/// </summary>
		PLUS_DEATH_RES = 315,

		// 全属性結界、全状態異常結界
		PLUS_ALL_ELEMENT_RES = 401,
		PLUS_ALL_STATUS_RES = 402,

		// 被ガード、被逃走率アップ
		PLUS_GUARD_RATE_BONUS = 501,
		PLUS_ESCAPE_RATE_BONUS = 502,

		// 与ダメアップ、与回復アップ、追加効果発生率アップ、クリダメ率アップ
		PLUS_DAMAGE_PER_BONUS = 601,
		PLUS_HEAL_PER_BONUS = 602,
		PLUS_ADD_EFFECT_INVOKE_RATE_BONUS = 603,
		PLUS_CRITICAL_DAMEGE_PER_BONUS = 604,

		// 被ダメ軽減、被回復量アップ
		PLUS_DAMEGE_CUT_PER_BONUS = 701,
		PLUS_HEAL_VAL_PER_BONUS = 702,

		// 吸収、再生
		PLUS_DRAIN_PER_BONUS = 801,
		PLUS_REGENERATE_PER_BONUS = 802,

		// 浮遊、根性、全ステータス（～1000）
		PLUS_FLOATING = 901,
		PLUS_GUTS = 902,
		/// <summary>
		/// A single kind that covers max HP and all six stats at once.
		/// </summary>
		PLUS_MAX_HP_STR_VIT_INT_AGI_DEX_LUK = 903,

		// ドロップ、レアドロ、経験値
		PLUS_ITEM_DROP_RATE = 1001,
		PLUS_RARE_DROP_RATE = 1002,
		/// <summary>
		/// Values from 1001 upward lie past every range labelled above.
		/// </summary>
		PLUS_EXP = 1003,
	}

	/// <summary>
	/// 武器の種類（ItemMasterのitemKindFlg）
	/// </summary>
	public enum WeaponKind {
		/// <summary>
		/// These are itemKindFlg values, a number space separate from EnchantKind IDs.
		/// </summary>
		FIST_M = 10,
		FIST_L = 11,
	}
}

/*
 * Maps the BattleEffectMaster table to BattleEffectMasterData. PutData reads each named column
 * into a new object, and Update writes an object back as one positional REPLACE statement. Because
 * every read builds a fresh object, changes to a returned object stay local until they are passed
 * to Update. Selects and deletes come from AbstractDbTable, keyed by its default id column.
 */
using UnityEngine;
using System.Text;

/**
戦闘効果マスターテーブルクラス.
取得したデータは書き換えられることがあるので、取得ごとに新しいオブジェクトを返す.
*/
public class BattleEffectMasterTable : AbstractDbTable<BattleEffectMasterData> {
	
	/// <summary>
	/// These are the 33 column names of BattleEffectMaster, listed in the same order in which
	/// Update writes its VALUES list.
	/// </summary>
	private static readonly string COL_ID = "id"; 
	private static readonly string COL_KINDFLG = "kindFlg"; 
	private static readonly string COL_ADDSTATEID = "addStateId"; 
	private static readonly string COL_EFFECTTRUN = "effectTrun"; 
	private static readonly string COL_HP = "hp"; 
	private static readonly string COL_STR = "str"; 
	private static readonly string COL_VIT = "vit"; 
	private static readonly string COL_INTL = "intl"; 
	private static readonly string COL_AGI = "agi"; 
	private static readonly string COL_DEX = "dex"; 
	private static readonly string COL_LUK = "luk"; 
	private static readonly string COL_FIRERES = "fireRes"; 
	private static readonly string COL_WATERRES = "waterRes"; 
	private static readonly string COL_THUNDERRES = "thunderRes"; 
	private static readonly string COL_WINDRES = "windRes"; 
	private static readonly string COL_EARTHRES = "earthRes"; 
	private static readonly string COL_LIGHTRES = "lightRes"; 
	private static readonly string COL_DARKRES = "darkRes"; 
	private static readonly string COL_POISONRES = "poisonRes"; 
	private static readonly string COL_PARALYSISRES = "paralysisRes"; 
	private static readonly string COL_BLINDRES = "blindRes"; 
	private static readonly string COL_SLEEPRES = "sleepRes"; 
	private static readonly string COL_PANICRES = "panicRes"; 
	private static readonly string COL_SILENTRES = "silentRes"; 
	private static readonly string COL_DEATHRES = "deathRes"; 
	private static readonly string COL_AVOIDRATE = "avoidRate"; 
	private static readonly string COL_COUNTERRATE = "counterRate"; 
	private static readonly string COL_MAGICAVOIDRATE = "magicAvoidRate"; 
	private static readonly string COL_MAGICCOUNTERRATE = "magicCounterRate"; 
	private static readonly string COL_CRITICALRATE = "criticalRate"; 
	private static readonly string COL_SPECIALTARGETCOEFONE = "specialTargetCoefOne"; 
	private static readonly string COL_SPECIALTARGETCOEFTWO = "specialTargetCoefTwo"; 
	private static readonly string COL_SPECIALTARGETCOEFTHREE = "specialTargetCoefThree"; 

	/** コンストラクタ.*/
	public BattleEffectMasterTable(ref SqliteDatabase db) : base(ref db) { }
	
	/** テーブル名を返す.*/
	protected override string TableName { get { return "BattleEffectMaster"; } }

	/** 旧バージョンのデータベースからデータを引き継ぐ.*/
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb) {
	}

	/** 更新する.*/
	public override void Update(BattleEffectMasterData data) {
		// Rows whose id is at or below DbDefine.DB_INVALID_PRIMARY_ID are skipped with no write
		// and no error.
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID) {
			return;
		}

		//SQLにして投げる
		StringBuilder builder = new StringBuilder();
		// REPLACE INTO with a bare VALUES list fills the columns by position, so the 33 values
		// below must follow the table's column order exactly, and adding or reordering a column
		// needs the same change here. A row clashing on a unique key is replaced, and otherwise a
		// new row is inserted.
		builder.Append("REPLACE INTO ");
		builder.Append(TableName);
		builder.Append(" VALUES(");
		builder.Append(data.id);								//id
		builder.Append(",");
		// The flag is stored as DB_VALUE_TRUE or DB_VALUE_FALSE. GetBoolValue reads anything other
		// than DB_VALUE_FALSE as true, so the value reads back unchanged.
		builder.Append((data.kindFlg == true) ? DbDefine.DB_VALUE_TRUE : DbDefine.DB_VALUE_FALSE);		//kindFlg
		builder.Append(",");
		builder.Append(data.addStateId);						//addStateId
		builder.Append(",");
		builder.Append(data.effectTrun);						//effectTrun
		builder.Append(",");
		// From here on the values are the inherited Status fields, which PutData reads back with
		// GetIntValue.
		builder.Append(data.hp);								//hp
		builder.Append(",");
		builder.Append(data.str);								//str
		builder.Append(",");
		builder.Append(data.vit);								//vit
		builder.Append(",");
		builder.Append(data.intl);								//intl
		builder.Append(",");
		builder.Append(data.agi);								//agi
		builder.Append(",");
		builder.Append(data.dex);								//dex
		builder.Append(",");
		builder.Append(data.luk);								//luk
		builder.Append(",");
		builder.Append(data.fireRes);							//fireRes
		builder.Append(",");
		builder.Append(data.waterRes);							//waterRes
		builder.Append(",");
		builder.Append(data.thunderRes);						//thunderRes
		builder.Append(",");
		builder.Append(data.windRes);							//windRes
		builder.Append(",");
		builder.Append(data.earthRes);							//earthRes
		builder.Append(",");
		builder.Append(data.lightRes);							//lightRes
		builder.Append(",");
		builder.Append(data.darkRes);							//darkRes
		builder.Append(",");
		builder.Append(data.poisonRes);							//poisonRes
		builder.Append(",");
		builder.Append(data.paralysisRes);						//paralysisRes
		builder.Append(",");
		builder.Append(data.blindRes);							//blindRes
		builder.Append(",");
		builder.Append(data.sleepRes);							//sleepRes
		builder.Append(",");
		builder.Append(data.panicRes);							//panicRes
		builder.Append(",");
		builder.Append(data.silentRes);							//silentRes
		builder.Append(",");
		builder.Append(data.deathRes);							//deathRes
		builder.Append(",");
		builder.Append(data.avoidRate);							//avoidRate
		builder.Append(",");
		builder.Append(data.counterRate);						//counterRate
		builder.Append(",");
		builder.Append(data.magicAvoidRate);					//magicAvoidRate
		builder.Append(",");
		builder.Append(data.magicCounterRate);					//magicCounterRate
		builder.Append(",");
		builder.Append(data.criticalRate);						//criticalRate
		builder.Append(",");
		builder.Append(data.specialTargetCoefOne);				//specialTargetCoefOne
		builder.Append(",");
		builder.Append(data.specialTargetCoefTwo);				//specialTargetCoefTwo
		builder.Append(",");
		builder.Append(data.specialTargetCoefThree);			//specialTargetCoefThree
		builder.Append(");");
		// The statement runs at once on the shared handle, and nothing is returned to show whether
		// a row changed.
		mDb.ExecuteNonQuery(builder.ToString());
	}

	/** データを取り出す.*/
	protected override BattleEffectMasterData PutData(DataRow row) {
		// Every call builds a new object, and a null column reads as 0 or false through the base
		// helpers, so a row with empty columns still maps.
		return new BattleEffectMasterData {
			id = GetIntValue(row, "id"), 
			kindFlg = GetBoolValue(row, "kindFlg"), 
			addStateId = GetIntValue(row, "addStateId"), 
			effectTrun = GetIntValue(row, "effectTrun"), 
			hp = GetIntValue(row, "hp"), 
			str = GetIntValue(row, "str"), 
			vit = GetIntValue(row, "vit"), 
			intl = GetIntValue(row, "intl"), 
			agi = GetIntValue(row, "agi"), 
			dex = GetIntValue(row, "dex"), 
			luk = GetIntValue(row, "luk"), 
			fireRes = GetIntValue(row, "fireRes"), 
			waterRes = GetIntValue(row, "waterRes"), 
			thunderRes = GetIntValue(row, "thunderRes"), 
			windRes = GetIntValue(row, "windRes"), 
			earthRes = GetIntValue(row, "earthRes"), 
			lightRes = GetIntValue(row, "lightRes"), 
			darkRes = GetIntValue(row, "darkRes"), 
			poisonRes = GetIntValue(row, "poisonRes"), 
			paralysisRes = GetIntValue(row, "paralysisRes"), 
			blindRes = GetIntValue(row, "blindRes"), 
			sleepRes = GetIntValue(row, "sleepRes"), 
			panicRes = GetIntValue(row, "panicRes"), 
			silentRes = GetIntValue(row, "silentRes"), 
			deathRes = GetIntValue(row, "deathRes"), 
			avoidRate = GetIntValue(row, "avoidRate"), 
			counterRate = GetIntValue(row, "counterRate"), 
			magicAvoidRate = GetIntValue(row, "magicAvoidRate"), 
			magicCounterRate = GetIntValue(row, "magicCounterRate"), 
			criticalRate = GetIntValue(row, "criticalRate"), 
			specialTargetCoefOne = GetIntValue(row, "specialTargetCoefOne"), 
			specialTargetCoefTwo = GetIntValue(row, "specialTargetCoefTwo"), 
			specialTargetCoefThree = GetIntValue(row, "specialTargetCoefThree")
			}; 
	}
}

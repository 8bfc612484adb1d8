/*
 * Maps rows of the EnemyMaster SQLite table to EnemyMasterData objects and back, building every
 * SQL statement as text with a StringBuilder. Update writes one whole row by position with REPLACE
 * INTO, while PutData reads a DataRow back by column name, so both must agree with the table's
 * column order and names. The two Select methods join EnemyCapture on id, keep rows whose
 * releaseLevel is zero or more, and split that result at id 1001: ids below it go to one list, ids
 * from 1001 upward to the other. Every query runs on the database reference passed to the base
 * class by the constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Data;

/// <summary>
/// エネミーマスター.
/// </summary>
public class EnemyMasterTable : AbstractDbTable<EnemyMasterData> 
{
	/// <summary>
	/// Holds no state of its own; the database reference goes straight to the base table class,
	/// whose mDb every statement below is executed on.
	/// </summary>
	public EnemyMasterTable(ref SqliteDatabase db):base(ref db)
	{
	}


	// カラム名.
	private static readonly string	COL_ID					= "id";						// ID.
	private static readonly string	COL_NAMEID				= "nameId";					// 名前ID.
	private static readonly string	COL_DESCRIPTIONID		= "descriptionId";			// 解説ID.
	private static readonly string	COL_ICONID				= "iconId";					// アイコンID.
	private static readonly string	COL_RACEID				= "raceId";					// 種族ID.
	private static readonly string	COL_JOBID				= "jobId";					// 職業ID.
	private static readonly string	COL_HP					= "hp";						// HP.
	private static readonly string	COL_STR					= "str";					// STR.
	private static readonly string	COL_VIT					= "vit";					// VIT.
	private static readonly string	COL_INTL				= "intl";					// INTL.
	private static readonly string	COL_AGI					= "agi";					// AGI.
	private static readonly string	COL_DEX					= "dex";					// DEX.
	private static readonly string	COL_LUK					= "luk";					// LUK.
	private static readonly string	COL_FIRERES				= "fireRes";				// Resist fire.
	private static readonly string	COL_WATERRES			= "waterRes";				// Resist water.
	private static readonly string	COL_THUNDERRES			= "thunderRes";				// Resist thunder.
	private static readonly string	COL_WINDRES				= "windRes";				// Resist wind.
	private static readonly string	COL_EARTHRES			= "earthRes";				// Resist earth.
	private static readonly string	COL_LIGHTRES			= "lightRes";				// Resist light.
	private static readonly string	COL_DARKRES		    	= "darkRes";				// Resist dark.
	private static readonly string	COL_POISONRES			= "poisonRes";				// Resist poison.
	private static readonly string	COL_PARALYSISRES		= "paralysisRes";			// Resist paralysis.
	private static readonly string	COL_BLINDRES			= "blindRes";				// Resist blind.
	private static readonly string	COL_SLEEPRES			= "sleepRes";				// Resist sleep.
	private static readonly string	COL_PANICRES			= "panicRes";				// Resist panic.
	private static readonly string	COL_SILENTRES			= "silentRes";				// Resist silent.
	private static readonly string	COL_DEATHRES			= "deathRes";				// Resist death.
	private static readonly string	COL_AVOIDRATE			= "avoidRate";				// Avoid rate.
	private static readonly string	COL_COUNTERRATE			= "counterRate";			// Counter rate.
	private static readonly string	COL_MAGICAVOIDRATE		= "magicAvoidRate";			// Magic avoid rate.
	private static readonly string	COL_MAGICCOUNTERRATE	= "magicCounterRate";		// Magic counter rate.
	private static readonly string	COL_CRITICALRATE		= "criticalRate";			// Critical rate.
	/// <summary>
	/// The four skill columns are text columns: Update wraps their values in single quotes after
	/// escaping, and PutData reads them back with GetStringValue as raw strings, without parsing
	/// their contents.
	/// </summary>
	private static readonly string	COL_ACTIVESKILLIDS		= "activeSkillIds";
	private static readonly string	COL_ACTIVESKILLLEVELS	= "activeSkillLevels";
	private static readonly string	COL_PASSIVESKILLIDS		= "passiveSkillIds";
	private static readonly string	COL_PASSIVESKILLLEVELS	= "passiveSkillLevels";
	private static readonly string	COL_HAVEEXP 			= "haveExp";				// 所持経験値.


	/// <summary>
	/// テーブル名取得.
	/// </summary>
	protected override string TableName
	{
		// Used both as the target of Update and as the prefix for qualified column references such
		// as EnemyMaster.id in the join queries, so it must equal the real table name.
		get{ return "EnemyMaster";}
	}

	/// <summary>
	/// SQL文字列リテラル用にエスケープ.
	/// </summary>
	private static string EscapeSql(string value)
	{
		// Doubles each single quote so the value stays one SQL string literal, e.g. "a'b" becomes
		// "a''b". A null value returns null, and StringBuilder.Append of a null string appends
		// nothing, so Update then writes an empty literal ''.
		return value == null ? null : value.Replace("'", "''");
	}

	/// <summary>
	/// データをマージ.
	/// </summary>
	/// <param name="oldDbVersion">Old db version.</param>
	/// <param name="newDbVersion">New db version.</param>
	/// <param name="oldDb">Old db.</param>
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb)
	{
	}
	/// <summary>
	/// データ更新.
	/// </summary>
	/// <param name="data">Data.</param>
	public override void Update(EnemyMasterData data)
	{
		// Rows whose id is at or below DbDefine.DB_INVALID_PRIMARY_ID are skipped silently:
		// nothing is written and no error is raised.
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID)
		{
			return;
		}

		StringBuilder 	sb = new StringBuilder ();
		// REPLACE INTO replaces any row with the same primary key as a whole, so every column must
		// be supplied. VALUES is positional, so the order of the appends below must match the
		// table's column order exactly; adding a column means adding it here in the same place.
		sb.Append("REPLACE INTO ");
		sb.Append(TableName);
		sb.Append(" VALUES(");
		sb.Append(data.id);
		sb.Append(",");
		sb.Append(data.nameId);
		sb.Append(",");
		sb.Append(data.descriptionId);
		sb.Append(",");
		sb.Append(data.iconId);
		sb.Append(",");
		sb.Append(data.raceId);
		sb.Append(",");
		sb.Append(data.jobId);
		sb.Append(",");
		sb.Append(data.hp);
		sb.Append(",");
		sb.Append(data.str);
		sb.Append(",");
		sb.Append(data.vit);
		sb.Append(",");
		sb.Append(data.intl);
		sb.Append(",");
		sb.Append(data.agi);
		sb.Append(",");
		sb.Append(data.dex);
		sb.Append(",");
		sb.Append(data.luk);
		sb.Append(",");
		sb.Append(data.fireRes);
		sb.Append(",");
		sb.Append(data.waterRes);
		sb.Append(",");
		sb.Append(data.thunderRes);
		sb.Append(",");
		sb.Append(data.windRes);
		sb.Append(",");
		sb.Append(data.earthRes);
		sb.Append(",");
		sb.Append(data.lightRes);
		sb.Append(",");
		sb.Append(data.darkRes);
		sb.Append(",");
		sb.Append(data.poisonRes);
		sb.Append(",");
		sb.Append(data.paralysisRes);
		sb.Append(",");
		sb.Append(data.blindRes);
		sb.Append(",");
		sb.Append(data.sleepRes);
		sb.Append(",");
		sb.Append(data.panicRes);
		sb.Append(",");
		sb.Append(data.silentRes);
		sb.Append(",");
		sb.Append(data.deathRes);
		sb.Append(",");
		sb.Append(data.avoidRate);
		sb.Append(",");
		sb.Append(data.counterRate);
		sb.Append(",");
		sb.Append(data.magicAvoidRate);
		sb.Append(",");
		sb.Append(data.magicCounterRate);
		sb.Append(",");
		sb.Append(data.criticalRate);
		sb.Append(",");
		// Text values are quoted and escaped; the numeric values before this point are appended
		// bare.
		sb.Append("'");
		sb.Append(EscapeSql(data.activeSkillIds));
		sb.Append("'");
		sb.Append(",");
		sb.Append("'");
		sb.Append(EscapeSql(data.activeSkillLevels));
		sb.Append("'");
		sb.Append(",");
		sb.Append("'");
		sb.Append(EscapeSql(data.passiveSkillIds));
		sb.Append("'");
		sb.Append(",");
		sb.Append("'");
		sb.Append(EscapeSql(data.passiveSkillLevels));
		sb.Append("'");
		sb.Append(",");
		// haveExp is the last column, after the four skill strings, matching its position in the
		// table.
		sb.Append(data.haveExp);
		sb.Append(");");
		
		// Runs the statement without reading back a result, so the caller gets no row count or
		// status.
		mDb.ExecuteNonQuery(sb.ToString());
	}
	/// <summary>
	/// データ設定.
	/// </summary>
	/// <param name="row">Row.</param>
	protected override EnemyMasterData PutData(DataRow row)
    {
		// Builds a fresh object per row; each field is read by its column name rather than by
		// position, so column order does not matter here but every name must exist in the result.
		EnemyMasterData data = new EnemyMasterData();

		data.id						= GetIntValue(row, "id");
		data.nameId					= GetIntValue(row, "nameId");
		data.descriptionId			= GetIntValue(row, "descriptionId");
		data.iconId					= GetIntValue(row, "iconId");
		data.raceId					= GetIntValue(row, "raceId");
		data.jobId					= GetIntValue(row, "jobId");
		data.hp						= GetIntValue(row, "hp");
		data.str					= GetIntValue(row, "str");
		data.vit					= GetIntValue(row, "vit");
		data.intl					= GetIntValue(row, "intl");
		data.agi					= GetIntValue(row, "agi");
		data.dex					= GetIntValue(row, "dex");
		data.luk					= GetIntValue(row, "luk");
		data.fireRes				= GetIntValue(row, "fireRes");
		data.waterRes			    = GetIntValue(row, "waterRes");
		data.thunderRes				= GetIntValue(row, "thunderRes");
		data.windRes				= GetIntValue(row, "windRes");
		data.earthRes				= GetIntValue(row, "earthRes");
		data.lightRes				= GetIntValue(row, "lightRes");
		data.darkRes				= GetIntValue(row, "darkRes");
		data.poisonRes				= GetIntValue(row, "poisonRes");
		data.paralysisRes			= GetIntValue(row, "paralysisRes");
		data.blindRes				= GetIntValue(row, "blindRes");
		data.sleepRes				= GetIntValue(row, "sleepRes");
		data.panicRes				= GetIntValue(row, "panicRes");
		data.silentRes				= GetIntValue(row, "silentRes");
		data.deathRes				= GetIntValue(row, "deathRes");
		data.avoidRate				= GetIntValue(row, "avoidRate");
		data.counterRate			= GetIntValue(row, "counterRate");
		data.magicAvoidRate			= GetIntValue(row, "magicAvoidRate");
		data.magicCounterRate		= GetIntValue(row, "magicCounterRate");
		data.criticalRate			= GetIntValue(row, "criticalRate");
		data.activeSkillIds			= GetStringValue(row, "activeSkillIds");
		data.activeSkillLevels		= GetStringValue(row, "activeSkillLevels");
		data.passiveSkillIds		= GetStringValue(row, "passiveSkillIds");
		data.passiveSkillLevels		= GetStringValue(row, "passiveSkillLevels");
		data.haveExp				= GetIntValue(row, "haveExp");

		return data;
	}



	/// <summary>
	/// 解放済みで図鑑に表示できる有効なエネミーを取得する.
	/// エネミーマスターから来ているのでエネミー図鑑を参照する場合もある.
	/// </summary>
	public List<EnemyMasterData> SelectAlreadyReleased()
	{
		// Name of the capture table joined below; its releaseLevel column decides whether an enemy
		// counts as released.
		string 	tableCapture = "EnemyCapture";
		List<EnemyMasterData> list = new List<EnemyMasterData>();
		StringBuilder 	sb = new StringBuilder ();
		sb.Append("SELECT * FROM ");
		sb.Append(this.TableName);
		// An INNER JOIN keeps only enemies that also have an EnemyCapture row with the same id;
		// enemies with no capture row are never returned.
		sb.Append(" INNER JOIN ");
		sb.Append(tableCapture);
		sb.Append(" ON ");
		sb.Append(this.TableName).Append(".id");
		sb.Append("=");
		sb.Append(tableCapture).Append(".id");
		sb.Append(" WHERE ");
		// releaseLevel must be zero or greater; a row with a negative releaseLevel is left out
		// even though it exists in EnemyCapture.
		sb.Append(tableCapture).Append(".releaseLevel");
		sb.Append(">=");
		sb.Append(0);
		// お試しダンジョンのエネミーは図鑑に載せないので除外する.
		sb.Append(" AND ");
		// Keeps ids below 1001: an enemy with id 1000 is included here, while id 1001 is excluded
		// and appears only in SelectAlreadyReleasedInOmakeDungeon.
		sb.Append(this.TableName).Append(".id");
		sb.Append(	"<");
		sb.Append(	1001);
		sb.Append(";");
		DataTable dt = mDb.ExecuteQuery(sb.ToString());
		// Each joined row is turned into an EnemyMasterData by PutData; when no row matches, the
		// returned list is empty, never null.
		foreach (DataRow row in dt.Rows) {
			list.Add (PutData (row));
		}
		return list;
	}

	/// <summary>
	/// 解放済みのオマケダンジョンで図鑑に表示できる有効なエネミーを取得する.
	/// エネミーマスターから来ているのでエネミー図鑑を参照する場合もある.
	/// </summary>
	public List<EnemyMasterData> SelectAlreadyReleasedInOmakeDungeon()
	{
		string 	tableCapture = "EnemyCapture";
		List<EnemyMasterData> list = new List<EnemyMasterData>();
		StringBuilder 	sb = new StringBuilder ();
		sb.Append("SELECT * FROM ");
		sb.Append(this.TableName);
		sb.Append(" INNER JOIN ");
		sb.Append(tableCapture);
		sb.Append(" ON ");
		sb.Append(this.TableName).Append(".id");
		sb.Append("=");
		sb.Append(tableCapture).Append(".id");
		sb.Append(" WHERE ");
		sb.Append(tableCapture).Append(".releaseLevel");
		sb.Append(">=");
		sb.Append(0);
		// お試しダンジョンのエネミーだけ探す.
		sb.Append(" AND ");
		// The complement of the id < 1001 condition in SelectAlreadyReleased, so together the two
		// methods cover each released enemy exactly once.
		sb.Append(this.TableName).Append(".id");
		sb.Append(	">=");
		sb.Append(	1001);
		sb.Append(";");
		DataTable dt = mDb.ExecuteQuery(sb.ToString());
		foreach (DataRow row in dt.Rows) {
			list.Add (PutData (row));
		}
		return list;
	}
}

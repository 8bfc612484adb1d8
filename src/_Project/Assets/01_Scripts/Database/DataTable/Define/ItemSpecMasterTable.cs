/*
 * Reads and writes item spec rows. One item id can have a row per level, so the pair (id, level)
 * identifies a row. Update looks the pair up first, then builds either an INSERT with every value
 * in table column order or an UPDATE naming each column, and runs it on mDb from the base class.
 * Text columns for skill ids and levels go through EscapeSql and are quoted; all other values are
 * integers appended as they are. PutData turns a DataRow back into an ItemSpecMasterData by column
 * name, and both select methods use it.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using UnityEngine;
using MyLib;


/// <summary>
/// アイテムスペックテーブル.
/// </summary>
public class ItemSpecMasterTable : AbstractDbTable<ItemSpecMasterData>
{
	/// <summary>
	/// Passes the database reference to the base class; this class declares no instance fields of
	/// its own.
	/// </summary>
	public ItemSpecMasterTable(ref SqliteDatabase db) : base(ref db)
	{}

	/// <summary>
	/// These column names are used in the UPDATE statement, the key lookup and SelectFromItemId, so
	/// they must match the schema names exactly. The INSERT branch relies on column position
	/// instead.
	/// </summary>
	private static readonly string COL_ID				      = "id";
	private static readonly string COL_LEVEL				    = "level";
	private static readonly string COL_ELEMENTSID			      = "elementsId";
	private static readonly string COL_HP					        = "hp";
	private static readonly string COL_STR				      = "str";
	private static readonly string COL_VIT				      = "vit";
	private static readonly string COL_INTL				      = "intl";
	private static readonly string COL_AGI				      = "agi";
	private static readonly string COL_DEX				      = "dex";
	private static readonly string COL_LUK				      = "luk";
	private static readonly string COL_FIRERES			      = "fireRes";
	private static readonly string COL_WATERRES			      = "waterRes";
	private static readonly string COL_THUNDERRES			    = "thunderRes";
	private static readonly string COL_WINDRES			      = "windRes";
	private static readonly string COL_EARTHRES			      = "earthRes";
	private static readonly string COL_LIGHTRES			      = "lightRes";
	private static readonly string COL_DARKRES			      = "darkRes";
	private static readonly string COL_POISONRES			    = "poisonRes";
	private static readonly string COL_PARALYSISRES		    = "paralysisRes";
	private static readonly string COL_BLINDRES			      = "blindRes";
	private static readonly string COL_SLEEPRES			      = "sleepRes";
	private static readonly string COL_PANICRES			      = "panicRes";
	private static readonly string COL_SILENTRES			    = "silentRes";
	private static readonly string COL_DEATHRES			      = "deathRes";
	private static readonly string COL_AVOIDRATE			    = "avoidRate";
	private static readonly string COL_COUNTERRATE		    = "counterRate";
	private static readonly string COL_MAGICAVOIDRATE		  = "magicAvoidRate";
	private static readonly string COL_MAGICCOUNTERRATE	  = "magicCounterRate";
	private static readonly string COL_CRITICALRATE		    = "criticalRate";
	/// <summary>
	/// The four skill columns below are the only text columns, and both write branches escape and
	/// quote them.
	/// </summary>
	private static readonly string COL_ACTIVESKILLIDS		  = "activeSkillIds";
	private static readonly string COL_ACTIVESKILLLEVELS	= "activeSkillLevels";
	private static readonly string COL_PASSIVESKILIDS		  = "passiveSkilIds";
	private static readonly string COL_PASSIVESKILLEVELS	= "passiveSkilLevels";
	private static readonly string COL_SPECIALTARGETCOEFONE  = "specialTargetCoefOne";
	private static readonly string COL_SPECIALTARGETCOEFTWO	= "specialTargetCoefTwo";
	private static readonly string COL_SPECIALTARGETCOEFTHREE = "specialTargetCoefThree";


	/// <summary>
	/// This table name is placed into every statement built in this class.
	/// </summary>
	protected override string TableName
	{
		get { return "ItemSpecMaster"; }
	}

	/// <summary>
	/// No merge work is done for this table between database versions.
	/// </summary>
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb)
	{}

	/// <summary>
	/// Looks up one row by both key columns through the base class; Update treats a null result as
	/// no matching row.
	/// </summary>
	public ItemSpecMasterData SelectFromItemIdAndItemLevel(int id, int level)
	{
		return SelectFromPrimaryAndSecondaryKey(COL_ID, COL_LEVEL, id, level);
	}

	/// <summary>
	/// Doubles each single quote so the value can sit inside a '...' SQL literal; for example, it's
	/// becomes it''s. A null input returns null, which StringBuilder.Append adds as nothing, so the
	/// column is written as an empty string ''.
	/// </summary>
	private static string EscapeSql(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}

	/// <summary>
	/// Writes data as an insert or an update, depending on whether its (id, level) pair already
	/// exists.
	/// </summary>
	public override void Update(ItemSpecMasterData data)
	{
		// Ids at or below DbDefine.DB_INVALID_PRIMARY_ID are ignored before any lookup or
		// statement runs.
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID)
		{
			return;
		}
		
		StringBuilder query = new StringBuilder();
		// The same id with a different level counts as not found. So saving level 3 of an item
		// that only has levels 1 and 2 inserts a new row.
		ItemSpecMasterData find = SelectFromItemIdAndItemLevel(data.id, data.level);
		if(find == null)
		{
			// No column list is given, so the values must follow the table's column order exactly.
			// Adding or moving a column means changing this sequence at the same position.
			query.Append("INSERT INTO ");
			query.Append(TableName);
			query.Append(" VALUES(");
			query.Append(data.id);
			query.Append(",");
			query.Append(data.level);
			query.Append(",");
			query.Append(data.elementsId);
			query.Append(",");
			query.Append(data.hp);
			query.Append(",");
			query.Append(data.str);
			query.Append(",");
			query.Append(data.vit);
			query.Append(",");
			query.Append(data.intl);
			query.Append(",");
			query.Append(data.agi);
			query.Append(",");
			query.Append(data.dex);
			query.Append(",");
			query.Append(data.luk);
			query.Append(",");
			query.Append(data.fireRes);
			query.Append(",");
			query.Append(data.waterRes);
			query.Append(",");
			query.Append(data.thunderRes);
			query.Append(",");
			query.Append(data.windRes);
			query.Append(",");
			query.Append(data.earthRes);
			query.Append(",");
			query.Append(data.lightRes);
			query.Append(",");
			query.Append(data.darkRes);
			query.Append(",");
			query.Append(data.poisonRes);
			query.Append(",");
			query.Append(data.paralysisRes);
			query.Append(",");
			query.Append(data.blindRes);
			query.Append(",");
			query.Append(data.sleepRes);
			query.Append(",");
			query.Append(data.panicRes);
			query.Append(",");
			query.Append(data.silentRes);
			query.Append(",");
			query.Append(data.deathRes);
			query.Append(",");
			query.Append(data.avoidRate);
			query.Append(",");
			query.Append(data.counterRate);
			query.Append(",");
			query.Append(data.magicAvoidRate);
			query.Append(",");
			query.Append(data.magicCounterRate);
			query.Append(",");
			query.Append(data.criticalRate);
			query.Append(",");
			// Each text value is wrapped in single quotes after escaping; a stored value 1,2
			// becomes '1,2' in the statement.
			query.Append("'");
			query.Append(EscapeSql(data.activeSkillIds));
			query.Append("'");
			query.Append(",");
			query.Append("'");
			query.Append(EscapeSql(data.activeSkillLevels));
			query.Append("'");
			query.Append(",");
			query.Append("'");
			query.Append(EscapeSql(data.passiveSkilIds));
			query.Append("'");
			query.Append(",");
			query.Append("'");
			query.Append(EscapeSql(data.passiveSkilLevels));
			query.Append("'");
			query.Append(",");
			// The three coefficient values close the row after the quoted text columns, again as
			// plain integers.
			query.Append(data.specialTargetCoefOne);
			query.Append(",");
			query.Append(data.specialTargetCoefTwo);
			query.Append(",");
			query.Append(data.specialTargetCoefThree);
			query.Append(");");
		}
		else
		{
			// Every column except id is assigned. Level is set to the same value the WHERE clause
			// matches, so the row's key never changes here.
			query.Append("UPDATE ");
			query.Append(TableName);
			query.Append(" SET ");
			query.Append(COL_LEVEL);
			query.Append("=");
			query.Append(data.level);
			query.Append(",");
			query.Append(COL_ELEMENTSID);
			query.Append("=");
			query.Append(data.elementsId);
			query.Append(",");
			query.Append(COL_HP);
			query.Append("=");
			query.Append(data.hp);
			query.Append(",");
			query.Append(COL_STR);
			query.Append("=");
			query.Append(data.str);
			query.Append(",");
			query.Append(COL_VIT);
			query.Append("=");
			query.Append(data.vit);
			query.Append(",");
			query.Append(COL_INTL);
			query.Append("=");
			query.Append(data.intl);
			query.Append(",");
			query.Append(COL_AGI);
			query.Append("=");
			query.Append(data.agi);
			query.Append(",");
			query.Append(COL_DEX);
			query.Append("=");
			query.Append(data.dex);
			query.Append(",");
			query.Append(COL_LUK);
			query.Append("=");
			query.Append(data.luk);
			query.Append(",");
			query.Append(COL_FIRERES);
			query.Append("=");
			query.Append(data.fireRes);
			query.Append(",");
			query.Append(COL_WATERRES);
			query.Append("=");
			query.Append(data.waterRes);
			query.Append(",");
			query.Append(COL_THUNDERRES);
			query.Append("=");
			query.Append(data.thunderRes);
			query.Append(",");
			query.Append(COL_WINDRES);
			query.Append("=");
			query.Append(data.windRes);
			query.Append(",");
			query.Append(COL_EARTHRES);
			query.Append("=");
			query.Append(data.earthRes);
			query.Append(",");
			query.Append(COL_LIGHTRES);
			query.Append("=");
			query.Append(data.lightRes);
			query.Append(",");
			query.Append(COL_DARKRES);
			query.Append("=");
			query.Append(data.darkRes);
			query.Append(",");
			query.Append(COL_POISONRES);
			query.Append("=");
			query.Append(data.poisonRes);
			query.Append(",");
			query.Append(COL_PARALYSISRES);
			query.Append("=");
			query.Append(data.paralysisRes);
			query.Append(",");
			query.Append(COL_BLINDRES);
			query.Append("=");
			query.Append(data.blindRes);
			query.Append(",");
			query.Append(COL_SLEEPRES);
			query.Append("=");
			query.Append(data.sleepRes);
			query.Append(",");
			query.Append(COL_PANICRES);
			query.Append("=");
			query.Append(data.panicRes);
			query.Append(",");
			query.Append(COL_SILENTRES);
			query.Append("=");
			query.Append(data.silentRes);
			query.Append(",");
			query.Append(COL_DEATHRES);
			query.Append("=");
			query.Append(data.deathRes);
			query.Append(",");
			query.Append(COL_AVOIDRATE);
			query.Append("=");
			query.Append(data.avoidRate);
			query.Append(",");
			query.Append(COL_COUNTERRATE);
			query.Append("=");
			query.Append(data.counterRate);
			query.Append(",");
			query.Append(COL_MAGICAVOIDRATE);
			query.Append("=");
			query.Append(data.magicAvoidRate);
			query.Append(",");
			query.Append(COL_MAGICCOUNTERRATE);
			query.Append("=");
			query.Append(data.magicCounterRate);
			query.Append(",");
			query.Append(COL_CRITICALRATE);
			query.Append("=");
			query.Append(data.criticalRate);
			query.Append(",");
			// Text columns are escaped and quoted the same way as in the INSERT branch.
			query.Append(COL_ACTIVESKILLIDS);
			query.Append("=");
			query.Append("'");
			query.Append(EscapeSql(data.activeSkillIds));
			query.Append("'");
			query.Append(",");
			query.Append(COL_ACTIVESKILLLEVELS);
			query.Append("=");
			query.Append("'");
			query.Append(EscapeSql(data.activeSkillLevels));
			query.Append("'");
			query.Append(",");
			query.Append(COL_PASSIVESKILIDS);
			query.Append("=");
			query.Append("'");
			query.Append(EscapeSql(data.passiveSkilIds));
			query.Append("'");
			query.Append(",");
			query.Append(COL_PASSIVESKILLEVELS);
			query.Append("=");
			query.Append("'");
			query.Append(EscapeSql(data.passiveSkilLevels));
			query.Append("'");
			query.Append(",");
			query.Append(COL_SPECIALTARGETCOEFONE);
			query.Append("=");
			query.Append(data.specialTargetCoefOne);
			query.Append(",");
			query.Append(COL_SPECIALTARGETCOEFTWO);
			query.Append("=");
			query.Append(data.specialTargetCoefTwo);
			query.Append(",");
			query.Append(COL_SPECIALTARGETCOEFTHREE);
			query.Append("=");
			// The last SET item has no trailing comma, because WHERE follows directly.
			query.Append(data.specialTargetCoefThree);
			// Matching on both id and level changes only the row found above. For id 7 and level
			// 2, the statement ends with WHERE id=7 AND level=2;.
			query.Append(" WHERE ");
			query.Append(COL_ID);
			query.Append("=");
			query.Append(data.id);
			query.Append(" AND ");
			query.Append(COL_LEVEL);
			query.Append("=");
			query.Append(data.level);
			query.Append(";");
		}
		// Runs whichever statement was built; no affected-row count or result is read here.
		mDb.ExecuteNonQuery(query.ToString());
	}

	/// <summary>
	/// Builds a new object from one row, reading each column by its literal name, so unlike the
	/// INSERT branch the column order does not matter. Text columns use GetStringValue and all
	/// others use GetIntValue.
	/// </summary>
	protected override ItemSpecMasterData PutData(DataRow row)
	{
		return new ItemSpecMasterData()
		{
			id = GetIntValue(row, "id"),
			level = GetIntValue(row, "level"),
			elementsId = GetIntValue(row, "elementsId"),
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
			activeSkillIds = GetStringValue(row, "activeSkillIds"),
			activeSkillLevels = GetStringValue(row, "activeSkillLevels"),
			passiveSkilIds = GetStringValue(row, "passiveSkilIds"),
			passiveSkilLevels = GetStringValue(row, "passiveSkilLevels"),
			specialTargetCoefOne = GetIntValue(row, "specialTargetCoefOne"),
			specialTargetCoefTwo = GetIntValue(row, "specialTargetCoefTwo"),
			specialTargetCoefThree = GetIntValue(row, "specialTargetCoefThree")
		};
	}

	/// <summary>
	/// Returns every row for an item id, one per stored level, in the order the database gives
	/// them. An id with no rows gives an empty list, not null.
	/// </summary>
	public List<ItemSpecMasterData> SelectFromItemId(int id)
	{
		List<ItemSpecMasterData> list = new List<ItemSpecMasterData>();
		StringBuilder query = new StringBuilder();
		query.Append("SELECT * FROM ");
		query.Append(TableName);
		query.Append(" WHERE ");
		query.Append(COL_ID);
		query.Append("=");
		// For id 5 the finished query is SELECT * FROM ItemSpecMaster WHERE id=5;.
		query.Append(id);
		query.Append(";");
		DataTable result = mDb.ExecuteQuery(query.ToString());
		// Each row is converted through PutData, so the list holds new objects that are not tied
		// to the DataTable.
		foreach(DataRow row in result.Rows)
		{
			list.Add(PutData(row));
		}
		return list;
	}
}

/*
 * Defines RaceMasterData and RaceMasterTable, which reads and writes RaceMaster rows.
 * RaceMasterData adds id, name, description and icon ids to the stat and resistance fields it
 * inherits from Status. Update writes all thirty columns in order with REPLACE INTO, and PutData
 * reads them back into a new object. SelectFromPrimaryKey adds a per-table cache: the first lookup
 * of an id queries the database and stores the result, later lookups copy from the cache, and each
 * caller receives its own copy. SelectAllForCharaMake returns only races whose id is below a
 * special race id, and MargeData does nothing.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Data;

public class RaceMasterData : Status, AbstractData
{
	public int id;
	public int nameId;
	public int descriptionId;
	public int iconId;
		
	public RaceMasterData()
	{}

	/// <summary>
	/// Copy(org) fills the inherited fields, then the four fields declared here are copied. Both
	/// steps are needed for a full copy, and a field added here but left out of this list would be
	/// lost whenever the cache hands out copies.
	/// </summary>
	public void DeepCopy(RaceMasterData org)
	{
		Copy(org);
		id = org.id;
		nameId = org.nameId;
		descriptionId = org.descriptionId;
		iconId = org.iconId;
	}

	public void DebugPrint()
	{
		Debug.Log("RaceMasterData id=" + id + ", nameId=" + nameId + ", descriptionId=" + descriptionId + ", iconId=" + iconId + ", hp=" + hp + ", str=" + str + ", vit=" + vit + ", intl=" + intl + ", agi=" + agi + ", dex=" + dex + ", luk=" + luk + ", fireRes=" + fireRes + ", waterRes=" + waterRes + ", thunderRes=" + thunderRes + ", windRes=" + windRes + ", earthRes=" + earthRes + ", lightRes=" + lightRes + ", darkRes=" + darkRes + ", poisonRes=" + poisonRes + ", paralysisRes=" + paralysisRes + ", blindRes=" + blindRes + ", sleepRes=" + sleepRes + ", panicRes=" + panicRes + ", silentRes=" + silentRes + ", deathRes=" + deathRes + ", avoidRate=" + avoidRate + ", counterRate=" + counterRate + ", magicAvoidRate=" + magicAvoidRate + ", magicCounterRate=" + magicCounterRate + ", criticalRate=" + criticalRate);
	}

	/// <summary>
	/// Concatenates every field into one string with no separator; e.g. id 1, nameId 10 and
	/// descriptionId 20 start the result as "11020". The boundaries between values cannot be
	/// recovered from the result.
	/// </summary>
	public string GetValueString()
	{
		var result = string.Empty;
		result += id;
		result += nameId;
		result += descriptionId;
		result += iconId;
		result += hp;
		result += str;
		result += vit;
		result += intl;
		result += agi;
		result += dex;
		result += luk;
		result += fireRes;
		result += waterRes;
		result += thunderRes;
		result += windRes;
		result += earthRes;
		result += lightRes;
		result += darkRes;
		result += poisonRes;
		result += paralysisRes;
		result += blindRes;
		result += sleepRes;
		result += panicRes;
		result += silentRes;
		result += deathRes;
		result += avoidRate;
		result += counterRate;
		result += magicAvoidRate;
		result += magicCounterRate;
		result += criticalRate;
		return result;
	}
}

public class RaceMasterTable : AbstractDbTable<RaceMasterData>
{
	public RaceMasterTable(ref SqliteDatabase db) : base(ref db) { }

	/// <summary>
	/// Holds rows already read by SelectFromPrimaryKey, keyed by id. It lives as long as this table
	/// object, and Update does not touch it, so later writes are not seen by cached lookups.
	/// </summary>
	MyLib.CachedDictionary<int, RaceMasterData> mDictionary = new MyLib.CachedDictionary<int, RaceMasterData>();

	/// <summary>
	/// SelectAllForCharaMake offers only the ids below this value.
	/// </summary>
	public static readonly int SPECIAL_ID_ELIZA = MyLib.Define.DB_RACE_ID_ELIZA;

	static readonly string COL_ID = "id";
	static readonly string COL_NAMEID = "nameId";
	static readonly string COL_DESCRIPTIONID = "descriptionId";
	static readonly string COL_ICONID = "iconId";
	static readonly string COL_HP = "hp";
	static readonly string COL_STR = "str";
	static readonly string COL_VIT = "vit";
	static readonly string COL_INTL = "intl";
	static readonly string COL_AGI = "agi";
	static readonly string COL_DEX = "dex";
	static readonly string COL_LUK = "luk";
	static readonly string COL_FIRERES = "fireRes";
	static readonly string COL_WATERRES = "waterRes";
	static readonly string COL_THUNDERRES = "thunderRes";
	static readonly string COL_WINDRES = "windRes";
	static readonly string COL_EARTHRES = "earthRes";
	static readonly string COL_LIGHTRES = "lightRes";
	static readonly string COL_DARKRES = "darkRes";
	static readonly string COL_POISONRES = "poisonRes";
	static readonly string COL_PARALYSISRES = "paralysisRes";
	static readonly string COL_BLINDRES = "blindRes";
	static readonly string COL_SLEEPRES = "sleepRes";
	static readonly string COL_PANICRES = "panicRes";
	static readonly string COL_SILENTRES = "silentRes";
	static readonly string COL_DEATHRES = "deathRes";
	static readonly string COL_AVOIDRATE = "avoidRate";
	static readonly string COL_COUNTERRATE = "counterRate";
	static readonly string COL_MAGICAVOIDRATE = "magicAvoidRate";
	static readonly string COL_MAGICCOUNTERRATE = "magicCounterRate";
	static readonly string COL_CRITICALRATE = "criticalRate";

	protected override string TableName { get { return "RaceMaster"; } }

	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb)
	{
	}

	public override void Update(RaceMasterData data)
	{

		// Ids at or below the invalid-id marker are skipped without writing.
		if (data.id <= DbDefine.DB_INVALID_PRIMARY_ID) { return; }

		// Values are appended in the table's column order: the four ids, then hp through luk, the
		// element and status resistances, and the four rate fields. All are integers, so swapping
		// two of them would store values in the wrong columns without any error.
		var sb = new StringBuilder();
		sb.Append("REPLACE INTO "); sb.Append(TableName);
		sb.Append(" VALUES(");
		sb.Append(data.id);
		sb.Append(","); sb.Append(data.nameId);
		sb.Append(","); sb.Append(data.descriptionId);
		sb.Append(","); sb.Append(data.iconId);
		sb.Append(","); sb.Append(data.hp);
		sb.Append(","); sb.Append(data.str);
		sb.Append(","); sb.Append(data.vit);
		sb.Append(","); sb.Append(data.intl);
		sb.Append(","); sb.Append(data.agi);
		sb.Append(","); sb.Append(data.dex);
		sb.Append(","); sb.Append(data.luk);
		sb.Append(","); sb.Append(data.fireRes);
		sb.Append(","); sb.Append(data.waterRes);
		sb.Append(","); sb.Append(data.thunderRes);
		sb.Append(","); sb.Append(data.windRes);
		sb.Append(","); sb.Append(data.earthRes);
		sb.Append(","); sb.Append(data.lightRes);
		sb.Append(","); sb.Append(data.darkRes);
		sb.Append(","); sb.Append(data.poisonRes);
		sb.Append(","); sb.Append(data.paralysisRes);
		sb.Append(","); sb.Append(data.blindRes);
		sb.Append(","); sb.Append(data.sleepRes);
		sb.Append(","); sb.Append(data.panicRes);
		sb.Append(","); sb.Append(data.silentRes);
		sb.Append(","); sb.Append(data.deathRes);
		sb.Append(","); sb.Append(data.avoidRate);
		sb.Append(","); sb.Append(data.counterRate);
		sb.Append(","); sb.Append(data.magicAvoidRate);
		sb.Append(","); sb.Append(data.magicCounterRate);
		sb.Append(","); sb.Append(data.criticalRate);
		sb.Append(");");
		mDb.ExecuteNonQuery(sb.ToString());

	}

	protected override RaceMasterData PutData(DataRow row)
	{
		var ret = new RaceMasterData(){
			id = GetIntValue(row, "id"),
			nameId = GetIntValue(row, "nameId"),
			descriptionId = GetIntValue(row, "descriptionId"),
			iconId = GetIntValue(row, "iconId"),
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
		};
		return ret;
	}

	public List<RaceMasterData> SelectAllForCharaMake()
	{
		var ret = new List<RaceMasterData>();

		var sb = new StringBuilder();
		sb.Append("SELECT * FROM "); sb.Append(TableName);
		sb.Append(" WHERE ");
		// PrimaryKeyName comes from the base class; because the test is a strict less-than, the
		// special race itself and every id above it are left out.
		sb.Append(PrimaryKeyName); sb.Append("<"); sb.Append(SPECIAL_ID_ELIZA);
		sb.Append(";");
		var dataTable = mDb.ExecuteQuery(sb.ToString());
		foreach (DataRow row in dataTable.Rows)
		{
			ret.Add(PutData(row));
		}

		return ret;
	}
	
	/// <summary>
	/// On a cache hit, a fresh object is deep-copied from the cached one, so callers can change
	/// their result without altering the cache.
	/// </summary>
	public override RaceMasterData SelectFromPrimaryKey(int id)
	{
		RaceMasterData ret = null;
		if (mDictionary.ContainsKey(id)) {
			ret = new RaceMasterData();
			ret.DeepCopy(mDictionary.Get(id));
		} else {
			// On a cache miss, the base lookup runs. When it finds the row, the caller gets a copy
			// and the fetched object itself goes into the cache. An id with no row is not cached,
			// so every later request for it queries again and returns null.
			var row = base.SelectFromPrimaryKey(id);
			if (row != null) {
				ret = new RaceMasterData();
				ret.DeepCopy(row);
				mDictionary.Add(id, row);
			}
		}
		return ret;
	}
	
}

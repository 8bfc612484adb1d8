/*
 * Reads and writes job rows keyed by id, and keeps a per-id cache for single-row reads. Update
 * writes a whole row with one REPLACE statement, and PutData turns a DataRow back into a
 * JobMasterData by column name. SelectFromPrimaryKey fills mDictionary the first time it reads an
 * id and answers from it afterwards, always returning a deep copy so callers never hold the cached
 * object. The two list queries, for character making and homunculus creation, filter by id and go
 * straight to the database, as Update does; none of them touches mDictionary.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using UnityEngine;
using MyLib;


/// <summary>
/// ジョブテーブル.
/// １レコードずつキャッシュするテーブル.
/// </summary>
public class JobMasterTable : AbstractDbTable<JobMasterData>
{
	public JobMasterTable(ref SqliteDatabase db) : base(ref db)
	{}

	/// <summary>
	/// Cache of objects read by SelectFromPrimaryKey, keyed by job id. The stored objects are
	/// originals and are only handed out through DeepCopy.
	/// </summary>
	private MyLib.CachedDictionary<int, JobMasterData> mDictionary = new MyLib.CachedDictionary<int, JobMasterData>();

	private static readonly string COL_ID                         = "id";
	private static readonly string COL_NAMEID                     = "nameId";
	private static readonly string COL_DESCRIPTIONID              = "descriptionId";
	private static readonly string COL_ICONID                     = "iconId";
	private static readonly string COL_HP                         = "hp";
	private static readonly string COL_STR                        = "str";
	private static readonly string COL_VIT                        = "vit";
	private static readonly string COL_INTL                       = "intl";
	private static readonly string COL_AGI                        = "agi";
	private static readonly string COL_DEX                        = "dex";
	private static readonly string COL_LUK                        = "luk";
	private static readonly string COL_FIRERES                    = "fireRes";
	private static readonly string COL_WATERRES                   = "waterRes";
	private static readonly string COL_THUNDERRES                 = "thunderRes";
	private static readonly string COL_WINDRES                    = "windRes";
	private static readonly string COL_EARTHRES                   = "earthRes";
	private static readonly string COL_LIGHTRES                   = "lightRes";
	private static readonly string COL_DARKRES                    = "darkRes";
	private static readonly string COL_POISONRES                  = "poisonRes";
	private static readonly string COL_PARALYSISRES               = "paralysisRes";
	private static readonly string COL_BLINDRES                   = "blindRes";
	private static readonly string COL_SLEEPRES                   = "sleepRes";
	private static readonly string COL_PANICRES                   = "panicRes";
	private static readonly string COL_SILENTRES                  = "silentRes";
	private static readonly string COL_DEATHRES                   = "deathRes";
	private static readonly string COL_AVOIDRATE                  = "avoidRate";
	private static readonly string COL_COUNTERRATE                = "counterRate";
	private static readonly string COL_MAGICAVOIDRATE             = "magicAvoidRate";
	private static readonly string COL_MAGICCOUNTERRATE           = "magicCounterRate";
	private static readonly string COL_CRITICALRATE               = "criticalRate";
	private static readonly string COL_EQUIPABLEITEMKINDIDS1      = "equipableItemKindIds1";
	private static readonly string COL_EQUIPABLEITEMKINDIDS2      = "equipableItemKindIds2";
	private static readonly string COL_EQUIPABLEITEMKINDIDS3      = "equipableItemKindIds3";
	private static readonly string COL_EQUIPABLEITEMKINDIDS4      = "equipableItemKindIds4";
	private static readonly string COL_EQUIPABLEITEMKINDIDS5      = "equipableItemKindIds5";

	protected override string TableName
	{
		get { return "JobMaster"; }
	}

	/// <summary>
	/// No merge work is done for this table between database versions.
	/// </summary>
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb)
	{}

	/// <summary>
	/// Doubles single quotes so the value fits inside a '...' literal, so a'b becomes a''b. A null
	/// input returns null, which is appended as nothing and gives ''.
	/// </summary>
	private static string EscapeSql(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}

	/// <summary>
	/// Ids at or below DbDefine.DB_INVALID_PRIMARY_ID are ignored; any other id runs one REPLACE
	/// statement. mDictionary is not changed here, so SelectFromPrimaryKey keeps answering an
	/// already cached id from the object it stored earlier.
	/// </summary>
	public override void Update(JobMasterData data)
	{
		if( data.id <= DbDefine.DB_INVALID_PRIMARY_ID )
		{
			return;
		}
		
		StringBuilder query = new StringBuilder();
		// SQLite's REPLACE deletes any row that conflicts with the new one on a unique key and
		// then inserts, so saving an existing id swaps the whole row. There is no column list, so
		// the values must follow the table's column order.
		query.Append("REPLACE INTO ");
		query.Append(TableName);
		query.Append(" VALUES(");
		query.Append(data.id);
		query.Append(",");
		query.Append(data.nameId);
		query.Append(",");
		query.Append(data.descriptionId);
		query.Append(",");
		query.Append(data.iconId);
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
		// The five equipable kind strings are escaped and quoted as text literals, and they close
		// the value list.
		query.Append("'");
		query.Append(EscapeSql(data.equipableItemKindIds1));
		query.Append("'");
		query.Append(",");
		query.Append("'");
		query.Append(EscapeSql(data.equipableItemKindIds2));
		query.Append("'");
		query.Append(",");
		query.Append("'");
		query.Append(EscapeSql(data.equipableItemKindIds3));
		query.Append("'");
		query.Append(",");
		query.Append("'");
		query.Append(EscapeSql(data.equipableItemKindIds4));
		query.Append("'");
		query.Append(",");
		query.Append("'");
		query.Append(EscapeSql(data.equipableItemKindIds5));
		query.Append("'");
		query.Append(");");
		mDb.ExecuteNonQuery(query.ToString());
	}

	/// <summary>
	/// Builds a new object from one row by literal column names, so column order does not matter
	/// here. The five equipable fields use GetStringValue and all others use GetIntValue.
	/// </summary>
	protected override JobMasterData PutData(DataRow row)
	{
		return new JobMasterData()
		{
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
			equipableItemKindIds1 = GetStringValue(row, "equipableItemKindIds1"),
			equipableItemKindIds2 = GetStringValue(row, "equipableItemKindIds2"),
			equipableItemKindIds3 = GetStringValue(row, "equipableItemKindIds3"),
			equipableItemKindIds4 = GetStringValue(row, "equipableItemKindIds4"),
			equipableItemKindIds5 = GetStringValue(row, "equipableItemKindIds5")
		};
	}

	/// <summary>
	/// マイキャラメイクに選べるジョブ一覧を取得します.
	/// </summary>
	/// <returns>ジョブ一覧.</returns>
	public List<JobMasterData> SelectAllForCharaMake()
	{
		// Reads straight from the database without using mDictionary, and returns a new list of
		// fresh objects, which is empty if nothing matches.
		List<JobMasterData> list = new List<JobMasterData>();
		StringBuilder query = new StringBuilder();
		query.Append("SELECT * FROM ");
		query.Append(TableName);
		query.Append(" WHERE ");
		// PrimaryKeyName comes from the base class. The comparison is strict, so the row whose id
		// equals MyLib.Define.DB_JOB_ID_ELIZA is left out, along with any higher id.
		query.Append(PrimaryKeyName);
		query.Append("<");
		query.Append(MyLib.Define.DB_JOB_ID_ELIZA);
		query.Append(";");
		DataTable result = mDb.ExecuteQuery(query.ToString());
		foreach(DataRow row in result.Rows)
		{
			list.Add(PutData(row));
		}
		return list;
	}

	/// <summary>
	/// ホムンクルス作成に選べるジョブ一覧を取得します.
	/// </summary>
	/// <returns>ジョブ一覧.</returns>
	public List<JobMasterData> SelectAllForHomunculus()
	{
		// Uses the same range as SelectAllForCharaMake, with two more ids excluded.
		List<JobMasterData> list = new List<JobMasterData>();
		StringBuilder query = new StringBuilder();
		query.Append("SELECT * FROM ");
		query.Append(TableName);
		query.Append(" WHERE ");

		// プリーストとプリーストウォーリアは選択できない
		query.Append(PrimaryKeyName);
		// Three conditions are joined by AND: not DB_JOB_ID_PRIEST, not DB_JOB_ID_PRIEST_WARRIOR,
		// and below DB_JOB_ID_ELIZA. Removing one AND term widens the list.
		query.Append("!=");
		query.Append(MyLib.Define.DB_JOB_ID_PRIEST);
		query.Append(" AND ");
		query.Append(PrimaryKeyName);
		query.Append("!=");
		query.Append(MyLib.Define.DB_JOB_ID_PRIEST_WARRIOR);
		query.Append(" AND ");
		query.Append(PrimaryKeyName);
		query.Append("<");
		query.Append(MyLib.Define.DB_JOB_ID_ELIZA);
		query.Append(";");
		// Like the other list query, this one bypasses mDictionary.
		DataTable result = mDb.ExecuteQuery(query.ToString());
		foreach(DataRow row in result.Rows)
		{
			list.Add(PutData(row));
		}
		return list;
	}

	/// <summary>
	/// データテーブル主キーでデータを取り出します.
	/// </summary>
	/// <param name="id">主キー.</param>
	public override JobMasterData SelectFromPrimaryKey(int id)
	{
		// Both branches return a new object, never the cached one, so a caller may change the
		// result without altering later reads.
		JobMasterData ret = null;
		// On a cache hit no database query runs.
		if( mDictionary.ContainsKey(id) )
		{
			// キャッシュがある場合、ディープコピーして返します
			ret = new JobMasterData();
			ret.DeepCopy(mDictionary.Get(id));
		}
		else
		{
			// キャッシュがない場合、基底クラスにDB参照を任せます
			JobMasterData org = base.SelectFromPrimaryKey(id);
			// A null result from the base class is not cached, so an unknown id queries the
			// database on every call and returns null. On success, org itself goes into the cache
			// and the caller gets the copy made just before.
			if( org != null )
			{
				ret = new JobMasterData();
				ret.DeepCopy(org);

				// 結果をキャッシュに入れておきます
				mDictionary.Add(id, org);
			}
		}
		// Returns null only when the id was neither cached nor found in the database.
		return ret;
	}
}

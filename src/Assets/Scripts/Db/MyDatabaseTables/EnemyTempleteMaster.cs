/*
 * Defines the enemy template record, made of a dungeon id, a boss flag and two text lists for
 * enemy ids and positions, together with the table class that reads and writes it. Lookups go
 * either by id plus dungeonId through the base class, or by dungeonId and boss flag through a
 * SELECT built here. Update first looks the id up and then issues either an INSERT with all
 * columns in table order or an UPDATE keyed on id, and PutData turns each returned row back into
 * an object.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using UnityEngine;

/// <summary>
/// エネミーテンプレマスターデータ.
/// </summary>
public class EnemyTempleteMasterData : AbstractData
{
	public	int			id;							// ID.
	public int			dungeonId;					// ダンションID.
	public bool			bossFlg;					// ボス戦か.
	/// <summary>
	/// Stored as a text column and written quoted; the string defaults to empty rather than null,
	/// and its inner format is not parsed in this file.
	/// </summary>
	public string		enemyIds = string.Empty;	// エネミーID(最大四体).
	public string		positionIds = string.Empty;	// 位置(最大四体).

	public EnemyTempleteMasterData()
	{
	}

	/// <summary>
	/// Writes every field on one line to the Unity console, with bossFlg shown as true or false.
	/// </summary>
	public void DebugPrint()
	{
		Debug.Log(
			"EnemyTempleteMasterData" + 
			" id=" + id +
			", dungeonId=" + dungeonId +
			", bossFlg=" + (bossFlg ? "true" : "false") +
			", enemyIds=" + enemyIds +
			", positionIds=" + positionIds
		);
	}
}

/// <summary>
/// エネミーテンプレマスターテーブル.
/// </summary>
public class EnemyTempleteMasterTable : AbstractDbTable<EnemyTempleteMasterData>
{
	public EnemyTempleteMasterTable(ref SqliteDatabase db):base(ref db)
	{
	}

	// カラム名.
	private static readonly string COL_ID 			= "id";			// ID.
	private static readonly string COL_DUNGEONID	= "dungeonId";	// ダンションID.
	private static readonly string COL_BOSSFLG		= "bossFlg";	// ボス戦か.
	private static readonly string COL_ENEMYIDS		= "enemyIds";	// エネミーID(最大四体).
	private static readonly string COL_POSITIONIDS	= "positionIds";// 位置(最大四体).

	/// <summary>
	/// テーブル名取得.
	/// </summary>
	protected override string TableName
	{
		get{ return "EnemyTempleteMaster";}
	}

	/// <summary>
	/// SQL文字列リテラル用にエスケープ.
	/// </summary>
	private static string EscapeSql(string value)
	{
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
	/// 主キーとセカンダリキーを指定して取得.
	/// </summary>
	/// <returns>The from primary.</returns>
	public EnemyTempleteMasterData SelectFromPrimaryAndSecondaryKey(int id, int dungeonId)
	{
		// Passes the id and dungeonId column names to the base overload, which performs the actual
		// two-column lookup.
		return SelectFromPrimaryAndSecondaryKey(COL_ID, COL_DUNGEONID, id, dungeonId);
	}

	/// <summary>
	/// ダンジョンIDとボス戦フラグからテンプレを取得する.
	/// </summary>
	/// <returns>The from primary and secondary key.</returns>
	public List<EnemyTempleteMasterData> SelectFromDungeonIdAndBossFlag(int id, bool isBoss)
	{
		// Returns every template for the dungeon with the requested boss flag; an empty list,
		// never null, when none match.
		List<EnemyTempleteMasterData> list = new List<EnemyTempleteMasterData>();
		StringBuilder sb = new StringBuilder();
		sb.Append("SELECT * FROM ");
		sb.Append(this.TableName);
		sb.Append(" WHERE ");
		sb.Append(COL_DUNGEONID);
		sb.Append("=");
		sb.Append(id);
		sb.Append(" AND ");
		sb.Append(COL_BOSSFLG);
		sb.Append("=");
		// The flag is compared as the integer 1 or 0, so the stored bossFlg values must use that
		// encoding for rows to match.
		sb.Append(isBoss ? 1 : 0);
		sb.Append(";");
		
		DataTable dt = mDb.ExecuteQuery(sb.ToString());
		foreach(DataRow row in dt.Rows)
		{   
			 list.Add(this.PutData(row));
		}
		return list;
	}

	/// <summary>
	/// データ更新.
	/// </summary>
	/// <param name="data">Data.</param>
	public override void Update(EnemyTempleteMasterData data)
	{
		// Ids at or below DbDefine.DB_INVALID_PRIMARY_ID are ignored without writing anything.
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID)
		{
			return;
		}
		
		StringBuilder 	sb = new StringBuilder ();
		// Existence is checked by a separate read before writing, so the INSERT branch runs only
		// when no row with this id was found.
		EnemyTempleteMasterData checkData = SelectFromPrimaryKey(data.id);
		if(checkData == null)
		{
			// Insert.
			sb.Append("INSERT INTO ");
			sb.Append(this.TableName);
			sb.Append(" VALUES(");
			sb.Append(data.id);
			sb.Append(",");
			sb.Append(data.dungeonId);
			sb.Append(",");
			// The boolean is written as DbDefine.DB_VALUE_TRUE or DB_VALUE_FALSE, and PutData
			// reads it back with GetBoolValue.
			sb.Append(data.bossFlg ? DbDefine.DB_VALUE_TRUE : DbDefine.DB_VALUE_FALSE);
			sb.Append(",");
			sb.Append("'");
			sb.Append(EscapeSql(data.enemyIds));
			sb.Append("'");
			sb.Append(",");
			sb.Append("'");
			sb.Append(EscapeSql(data.positionIds));
			sb.Append("'");
			sb.Append(");");
		}
		else
		{
			// Update.
			sb.Append("UPDATE ");
			sb.Append(this.TableName);
			sb.Append(" SET ");
			sb.Append(COL_DUNGEONID);
			sb.Append("=");
			sb.Append(data.dungeonId);
			sb.Append(",");
			sb.Append(COL_BOSSFLG);
			sb.Append("=");
			sb.Append(data.bossFlg ? DbDefine.DB_VALUE_TRUE : DbDefine.DB_VALUE_FALSE);
			sb.Append(",");
			sb.Append(COL_ENEMYIDS);
			sb.Append("=");
			sb.Append("'");
			sb.Append(EscapeSql(data.enemyIds));
			sb.Append("'");
			sb.Append(",");
			sb.Append(COL_POSITIONIDS);
			sb.Append("=");
			sb.Append("'");
			sb.Append(EscapeSql(data.positionIds));
			sb.Append("'");
			// The UPDATE is keyed on id alone, so dungeonId is overwritten with the new value
			// rather than used to pick the row.
			sb.Append(" WHERE ");
			sb.Append(COL_ID);
			sb.Append("=");
			sb.Append(data.id);
			sb.Append(";");
		}
		
		mDb.ExecuteNonQuery(sb.ToString());
	}
	
	/// <summary>
	/// データ設定.
	/// </summary>
	/// <param name="row">Row.</param>
	protected override EnemyTempleteMasterData PutData(DataRow row)
	{
		// Reads the five columns by name; bossFlg goes through GetBoolValue and the two lists stay
		// raw strings.
		EnemyTempleteMasterData data = new EnemyTempleteMasterData();
		
		data.id				= GetIntValue(row, "id");
		data.dungeonId		= GetIntValue(row, "dungeonId");
		data.bossFlg		= GetBoolValue(row, "bossFlg");
		data.enemyIds		= GetStringValue(row, "enemyIds");
		data.positionIds	= GetStringValue(row, "positionIds");
		
		return data;
	}
}

/*
 * Stores help entries, each with a kind id and the ids of its name and description, in the
 * HelpMaster SQLite table. Update writes whole rows with REPLACE INTO, PutData turns a DataRow
 * into a HelpMasterData, and SelectFromKindId returns every entry of one kind by running a SELECT
 * and passing each row through PutData.
 */
using System.Text;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// ヘルプマスターデータ.
/// </summary>
public class HelpMasterData : AbstractData
{
	/// <summary>
	/// Primary key; the entry's name and description are held as ids here, not as text.
	/// </summary>
	public	int		id;				// ヘルプID.
	public	int		kindId;			// 種別ID.
	public	int		nameId;			// 名前ID.
	public	int		descriptionId;	// 説明ID.

	public HelpMasterData()
	{
	}

	public void DebugPrint()
	{
		UnityEngine.Debug.Log(
			"HelpMasterData" + 
			" id=" + id +
			", kindId=" + kindId +
			", nameId=" + nameId +
			", descriptionId=" + descriptionId
		);
	}
}


/// <summary>
/// ヘルプマスターテーブル.
/// </summary>
public class HelpMasterTable : AbstractDbTable<HelpMasterData>
{
	public HelpMasterTable(ref SqliteDatabase db):base(ref db)
	{
	}
	// カラム名.
	private static readonly	string	COL_ID				= "id";				// ヘルプID.
	private static readonly	string	COL_KINDID			= "kindId";			// 種別ID.
	private static readonly	string	COL_NAMEID			= "nameId";			// 名前ID.
	private static readonly	string	COL_DESCRIPTIONID	= "descriptionId";	// 説明ID.


	/// <summary>
	/// テーブル名取得.
	/// </summary>
	protected override string TableName
	{
		get{ return "HelpMaster";}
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
	public override void Update(HelpMasterData data)
	{
		// Ids at or below DbDefine.DB_INVALID_PRIMARY_ID are ignored and nothing is written.
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID)
		{
			return;
		}
		
		StringBuilder 	sb = new StringBuilder ();
		// Positional VALUES in the order id, kindId, nameId, descriptionId must match the table's
		// columns; an existing row with the same id is replaced whole.
		sb.Append("REPLACE INTO ");
		sb.Append(this.TableName);
		sb.Append(" VALUES(");
		sb.Append(data.id);
		sb.Append(",");
		sb.Append(data.kindId);
		sb.Append(",");
		sb.Append(data.nameId);
		sb.Append(",");
		sb.Append(data.descriptionId);
		sb.Append(");");
		
		mDb.ExecuteNonQuery(sb.ToString());
	}
	
	/// <summary>
	/// データ設定.
	/// </summary>
	/// <param name="row">Row.</param>
	protected override HelpMasterData PutData(DataRow row)
	{
		// Reads the four integer columns by name into a new object.
		HelpMasterData data = new HelpMasterData();
		
		data.id						= GetIntValue(row, "id");				
		data.kindId					= GetIntValue(row, "kindId");			
		data.nameId					= GetIntValue(row, "nameId");			
		data.descriptionId			= GetIntValue(row, "descriptionId");	
		
		return data;
	}

	/// <summary>
	/// 種別IDから選択する.
	/// </summary>
	/// <returns>The from kind identifier.</returns>
	/// <param name="id">Identifier.</param>
	public List<HelpMasterData> SelectFromKindId(int id)
	{
		// Despite its name, the id parameter is compared against kindId, so the result holds every
		// help entry of that kind.
		List<HelpMasterData> list = new List<HelpMasterData>();
		StringBuilder sb = new StringBuilder();
		sb.Append("SELECT * FROM ");
		sb.Append(this.TableName);
		sb.Append(" WHERE ");
		sb.Append(COL_KINDID);
		sb.Append("=");
		sb.Append(id.ToString());
		sb.Append(";");
		
		// Each matching row becomes a HelpMasterData; when no rows match, the returned list is
		// empty, never null.
		DataTable dt = mDb.ExecuteQuery(sb.ToString());
		foreach(DataRow row in dt.Rows)
		{   
			list.Add(this.PutData(row));
		}
		return list;
	}
}

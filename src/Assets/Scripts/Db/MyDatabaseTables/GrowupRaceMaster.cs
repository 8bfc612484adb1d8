/*
 * Holds per-race growth values and reads and writes them in the GrowupRaceMaster SQLite table,
 * following the same scheme as the job growth table. The data class adds an id to the stat fields
 * inherited from Status. Update writes a whole row positionally with REPLACE INTO, PutData reads
 * one back by column name, and SelectFromPrimaryKey keeps each loaded row in a CachedDictionary
 * and returns copies of it. Writes through Update go to the database only, not to that cache.
 */
using System.Text;
using System.Data;
using MyLib;

/// <summary>
/// 種族成長マスターデータ.
/// </summary>
public class GrowupRaceMasterData : Status, AbstractData
{
	public int id;

	public GrowupRaceMasterData():base()
	{
	}

	/// <summary>
	/// 値のディープコピー.
	/// </summary>
	/// <param name="org"></param>
	public void DeepCopy(GrowupRaceMasterData org)
	{
		// Status.Copy brings over the stat values; id lives only on this class, so it is assigned
		// afterwards.
		this.Copy(org);
		this.id = org.id;
	}

	public void DebugPrint()
	{
		UnityEngine.Debug.Log(
			"GrowupRaceMasterData" + 
			" id=" + id +
			", hp=" + hp +
			", str=" + str +
			", vit=" + vit +
			", intl=" + intl +
			", agi=" + agi +
			", dex=" + dex +
			", luk=" + luk
		);
	}

	/// <summary>
	/// 値を文字列化.
	/// </summary>
	/// <returns></returns>
	public string GetValueString()
	{
		// Appends id and the seven stats back to back with no delimiter, so id 2 with hp 35 yields
		// a string beginning "235", the same start as id 23 with hp 5.
		string str = "";
		StringBuilder sb = new StringBuilder(str);
		sb.Append(id);
		sb.Append(hp);
		sb.Append(this.str);
		sb.Append(vit);
		sb.Append(intl);
		sb.Append(agi);
		sb.Append(dex);
		sb.Append(luk);

		return sb.ToString();
	}
}


/// <summary>
/// 種族成長マスターテーブル.
/// </summary>
public class GrowupRaceMasterTable : AbstractDbTable<GrowupRaceMasterData>
{
	public GrowupRaceMasterTable(ref SqliteDatabase db):base(ref db)
	{
	}

	// カラム名.
	private static readonly	string	COL_ID	= "id";
	private static readonly	string	COL_HP	= "hp";
	private static readonly	string	COL_STR	= "str";
	private static readonly	string	COL_VIT	= "vit";
	private static readonly	string	COL_INTL= "intl";
	private static readonly	string	COL_AGI	= "agi";
	private static readonly	string	COL_DEX	= "dex";
	private static readonly	string	COL_LUK	= "luk";

	/// <summary>
	/// 高速化のためのDictionary.
	/// </summary>
	private CachedDictionary<int, GrowupRaceMasterData> mDictionary = 
		new CachedDictionary<int, GrowupRaceMasterData>();

	/// <summary>
	/// テーブル名取得.
	/// </summary>
	protected override string TableName
	{
		get{ return "GrowupRaceMaster";}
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
	public override void Update(GrowupRaceMasterData data)
	{
		// Any id at or below DbDefine.DB_INVALID_PRIMARY_ID returns early and leaves the table
		// unchanged.
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID)
		{
			return;
		}
		
		StringBuilder 	sb = new StringBuilder ();
		// The eight values are positional and must follow the table's column order; REPLACE INTO
		// overwrites the whole row that has the same id.
		sb.Append("REPLACE INTO ");
		sb.Append(this.TableName);
		sb.Append(" VALUES(");
		sb.Append(data.id);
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
		sb.Append(");");
		
		mDb.ExecuteNonQuery(sb.ToString());
	}
	/// <summary>
	/// データ設定.
	/// </summary>
	/// <param name="row">Row.</param>
	protected override GrowupRaceMasterData PutData(DataRow row)
	{
		// Reads id and the seven stats by column name into a new object.
		GrowupRaceMasterData data = new GrowupRaceMasterData();
		
		data.id						= GetIntValue(row, "id");
		data.hp						= GetIntValue(row, "hp");
		data.str					= GetIntValue(row, "str");
		data.vit					= GetIntValue(row, "vit");
		data.intl					= GetIntValue(row, "intl");
		data.agi					= GetIntValue(row, "agi");
		data.dex					= GetIntValue(row, "dex");
		data.luk					= GetIntValue(row, "luk");
		
		return data;
	}

	/// <summary>
	/// オーバーライド.高速Ensureがあるので.
	/// </summary>
	/// @param	id			ID.
	public override GrowupRaceMasterData SelectFromPrimaryKey(int id)
	{
		GrowupRaceMasterData data = null;

		// Cache hit: the caller gets a new object deep-copied from the cached entry, never the
		// entry itself.
		if(mDictionary.ContainsKey(id))
		{
			data = new GrowupRaceMasterData();
			data.DeepCopy(mDictionary.Get(id));
		}
		else
		{
			// Cache miss: the base class queries the table; a null result is returned as is and is
			// not stored in the cache.
			GrowupRaceMasterData temp = base.SelectFromPrimaryKey(id);
			if(temp != null)
			{
				data = new GrowupRaceMasterData();
				data.DeepCopy(temp);
				// The loaded object becomes the cache entry while the caller keeps its copy; rows
				// changed later by Update are not refreshed here.
				mDictionary.Add(id, temp);
			}
		}

		return data;
	}
}

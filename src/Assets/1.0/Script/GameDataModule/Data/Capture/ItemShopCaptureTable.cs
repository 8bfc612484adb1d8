using UnityEngine;
using System.Text;
using System.Data;

/// <summary>
/// アイテムショップキャプチャーデータ.
/// </summary>
public class ItemShopCaptureData : AbstractData
{
	/// <summary>
	/// 習得したアイテムのID
	/// </summary>
	public int id;

	/// <summary>
	/// 所持数
	/// </summary>
	public int num;

	public void DebugPrint()
	{
		Debug.Log( "ItemShopCaptureData id=" + id + ", num=" + num );
	}
}

/// <summary>
/// アイテムショップキャプチャーテーブル.
/// </summary>
public class ItemShopCaptureTable : AbstractDbTable< ItemShopCaptureData >
{
	public ItemShopCaptureTable( ref SqliteDatabase db ) : base( ref db )
	{
	}

	// テーブル名.
	protected override string TableName { get { return "ItemShopCapture"; } }

	// カラム名.
	private static readonly string COL_ID = "id";
	private static readonly string COL_NUM = "num";
	
	/// <summary>
	/// Marges the data.
	/// </summary>
	/// <param name="oldDbVersion">Old db version.</param>
	/// <param name="newDbVersion">New db version.</param>
	/// <param name="oldDb">Old db.</param>
	public override void MargeData( int oldDbVersion , int newDbVersion , ref SqliteDatabase oldDb )
	{
		// The table is bound to oldDb only for reading. Each row it returns is written into this
		// database through Update, so the id check and the num clamp below also apply to migrated
		// rows.
		var table = new ItemShopCaptureTable( ref oldDb );
		var mergedItemShopCaptureDatalist = table.SelectAll();
		foreach( var mergeData in mergedItemShopCaptureDatalist )
		{
			// REPLACE overwrites a row here with the same id, so for an id present in both
			// databases the old database's num is kept.
			Update( mergeData );
		}
	}
	
	/// <summary>
	/// 指定のデータをUPDATE. 存在しないときはINSERTする
	/// </summary>
	/// <param name="data"></param>
	public override void Update( ItemShopCaptureData data )
	{
		// Rows whose id is at or below the invalid id are dropped without writing anything.
		if( data.id <= DbDefine.DB_INVALID_PRIMARY_ID ) return;
		
		// num is clamped to [-99999, 99999]: 120000 is stored as 99999 and -150000 as -99999.
		int maxValue = 99999;
		if( data.num < -maxValue )
		{
			data.num = -maxValue;
		}
		else if( maxValue < data.num )
		{
			data.num = maxValue;
		}
		
		var builder = new System.Text.StringBuilder();
		// REPLACE INTO deletes any row with the same key and then inserts, so this both updates
		// and inserts. VALUES is positional, so the order must stay id, num as in the table.
		builder.Append( "REPLACE INTO ");
		builder.Append( TableName );
		builder.Append( " VALUES(" );
		builder.Append( data.id );
		builder.Append( "," );
		builder.Append( data.num );
		builder.Append( ");" );
		
		mDb.ExecuteNonQuery( builder.ToString() );
	}
	
	/// <summary>
	/// データ取り出し
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="row">Row.</param>
	protected override ItemShopCaptureData PutData( DataRow row )
	{
		var data = new ItemShopCaptureData();
		data.id = GetIntValue( row, COL_ID );
		data.num = GetIntValue( row, COL_NUM );
		return data;
	}
}

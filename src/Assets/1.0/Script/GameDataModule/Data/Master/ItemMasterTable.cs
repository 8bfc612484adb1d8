/*
 * Reads and writes the item master table in the game's SQLite database and answers the item
 * queries for shops, selling, item lists and equipment changes. Each query method builds a SQL
 * string with StringBuilder, runs it through the shared mDb connection, and turns every returned
 * row into an object through one of two row mappers. PutData fills an ItemMasterData from the
 * master columns alone. PutDataForHaveItemData also reads the ItemCapture columns of a joined row
 * and fills a HaveItemData. Shop queries join the master to a shop table on id, while owned-item
 * queries join ItemCapture.itemId to the master id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Data;
using System.Text;

/// <summary>
/// アイテムマスターデータテーブルクラス.
/// </summary>
public class ItemMasterTable : AbstractDbTable<ItemMasterData>
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="db">Db.</param>
	public ItemMasterTable( ref SqliteDatabase db ) : base( ref db )
	{
	}

	// テーブル名.
	protected override string TableName { get { return "ItemMaster"; } }

	// カラム名.
	private static readonly string COL_ID = "id";
	/// <summary>
	/// These names must match the real column names, since queries are built from them and mapped
	/// rows are read by them; PutData uses the same names as literals, so a rename has to be made
	/// in both places.
	/// </summary>
	private static readonly string COL_NAMEID = "nameId";
	private static readonly string COL_DESCRIPTIONID = "descriptionId";
	private static readonly string COL_ICONID = "iconId";
	private static readonly string COL_RANK = "rank";
	private static readonly string COL_MAXLEVEL = "maxLevel";
	private static readonly string COL_PARTSID = "partsId";
	private static readonly string COL_ITEMKINDFLG = "itemKindFlg";
	private static readonly string COL_VALUE = "value";
	private static readonly string COL_SELLABLEFLG = "sellableFlg";
	private static readonly string COL_REFINEABLEFLG = "refineableFlg";
	private static readonly string COL_WEIGHTFLG = "weightFlg";
	private static readonly string COL_TWOHANDEDFLAG = "twoHandedFlag";
	private static readonly string COL_RAREFLG = "rareFlg";

	/// <summary>
	/// 他バージョンのテーブルからデータを引き継ぎます.
	/// </summary>
	/// <param name="oldDbVersion">Old db version.</param>
	/// <param name="newDbVersion">New db version.</param>
	/// <param name="oldDb">Old db.</param>
	public override void MargeData( int oldDbVersion , int newDbVersion , ref SqliteDatabase oldDb )
	{
	}

	/// <summary>
	/// 指定のデータをUPDATE. 存在しないときはINSERTする
	/// </summary>
	/// <param name="data"></param>
	public override void Update( ItemMasterData data )
	{
		// Rows whose id is at or below the invalid primary id are dropped silently, so Update
		// writes nothing for them and gives no error.
		if( data.id <= DbDefine.DB_INVALID_PRIMARY_ID ) return;
		
		// REPLACE INTO with a positional VALUES list inserts a new row or overwrites the row with
		// the same key, so the order of the appended values must match the table's column order
		// exactly.
		var builder = new System.Text.StringBuilder();
		builder.Append( "REPLACE INTO ");
		builder.Append( TableName );
		builder.Append( " VALUES(" );
		builder.Append( data.id );
		builder.Append( "," );
		builder.Append( data.nameId );
		builder.Append( "," );
		builder.Append( data.descriptionId );
		builder.Append( "," );
		builder.Append( data.iconId );
		builder.Append( "," );
		builder.Append( data.rank );
		builder.Append( "," );
		builder.Append( data.maxLevel );
		builder.Append( "," );
		builder.Append( data.partsId );
		builder.Append( "," );
		builder.Append( data.itemKindFlg );
		builder.Append( "," );
		builder.Append( data.value );
		builder.Append( "," );
		// Booleans are stored as the DbDefine true/false values rather than as C# True/False text,
		// which would not be valid in the SQL string.
		builder.Append( ( data.sellableFlg ) ? DbDefine.DB_VALUE_TRUE : DbDefine.DB_VALUE_FALSE );
		builder.Append( "," );
		builder.Append( ( data.refineableFlg ) ? DbDefine.DB_VALUE_TRUE : DbDefine.DB_VALUE_FALSE );
		builder.Append( "," );
		builder.Append( data.weightFlg );
		builder.Append( "," );
		builder.Append( ( data.twoHandedFlag ) ? DbDefine.DB_VALUE_TRUE : DbDefine.DB_VALUE_FALSE );
		builder.Append( "," );
		builder.Append( ( data.rareFlg ) ? DbDefine.DB_VALUE_TRUE : DbDefine.DB_VALUE_FALSE );
		builder.Append( ");" );

		// Every value appended here is numeric, so the statement needs no quoting.
		mDb.ExecuteNonQuery( builder.ToString() );
	}
	
	/// <summary>
	/// データ取り出し
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="row">Row.</param>
	protected override ItemMasterData PutData( DataRow row )
	{
		// Columns are read by name, so a row from SELECT * or from a join works as long as these
		// names are present.
		var data = new ItemMasterData();
		data.id = GetIntValue( row, "id" );
		data.nameId = GetIntValue( row, "nameId" );
		data.descriptionId = GetIntValue( row, "descriptionId" );
		data.iconId = GetIntValue( row, "iconId" );
		data.rank = GetIntValue( row, "rank" );
		data.maxLevel = GetIntValue( row, "maxLevel" );
		data.partsId = GetIntValue( row, "partsId" );
		data.itemKindFlg = GetIntValue( row, "itemKindFlg" );
		data.value = GetIntValue( row, "value" );
		data.sellableFlg = GetBoolValue( row, "sellableFlg" );
		data.refineableFlg = GetBoolValue( row, "refineableFlg" );
		data.weightFlg = GetIntValue( row, "weightFlg" );
		data.twoHandedFlag = GetBoolValue( row, "twoHandedFlag" );
		data.rareFlg = GetBoolValue( row, "rareFlg" );
		return data;
	}
	
	/// <summary>
	/// Maps a row from an ItemMaster–ItemCapture join; it expects the full column list that the
	/// HaveItemData queries below select.
	/// </summary>
	private HaveItemData PutDataForHaveItemData( DataRow row )
	{
		var data = new HaveItemData();
		// In the join queries the selected id is ItemCapture.id, so this id is the owned-item row
		// id and the master item id arrives in itemId below.
		data.id = GetIntValue( row, COL_ID );
		data.nameId = GetIntValue( row, COL_NAMEID );
		data.descriptionId = GetIntValue( row, COL_DESCRIPTIONID );
		data.iconId = GetIntValue( row, COL_ICONID );
		data.rank = GetIntValue( row, COL_RANK );
		data.maxLevel = GetIntValue( row, COL_MAXLEVEL );
		data.partsId = GetIntValue( row, COL_PARTSID );
		data.itemKindFlg = GetIntValue( row, COL_ITEMKINDFLG );
		data.value = GetIntValue( row, COL_VALUE );
		data.sellableFlg = GetBoolValue( row, COL_SELLABLEFLG );
		data.refineableFlg = GetBoolValue( row, COL_REFINEABLEFLG );
		data.weightFlg = GetIntValue( row, COL_WEIGHTFLG );
		data.twoHandedFlag = GetBoolValue( row, COL_TWOHANDEDFLAG );
		data.rareFlg = GetBoolValue( row, COL_RAREFLG );
		// These remaining columns come from ItemCapture, and enchantIds and enchantLevels are read
		// as strings rather than parsed here.
		data.itemId = GetIntValue( row, "itemId" );
		data.level = GetIntValue( row, "level" );
		data.num = GetIntValue( row, "num" );
		data.equipmentId = GetIntValue( row, "equipmentId" );
		data.equipmentPartsId = GetIntValue( row, "equipmentPartsId" );
		data.enchantIds = GetStringValue( row, "enchantIds" );
		data.enchantLevels = GetStringValue( row, "enchantLevels" );
		data.lockFlg = GetBoolValue( row, "lockFlg" );
		return data;
	}
	
	/// <summary>
	/// Returns each distinct item kind flag found among master items with the given parts id; the
	/// query has no ORDER BY, so the list order is whatever SQLite returns, and the list is empty
	/// when no item matches.
	/// </summary>
	public List<int> SelectItemKindFlagsFromPartsId( int partsId )
	{
		List<int> list = new List<int>();
		
		var builder = new StringBuilder();
		// DISTINCT collapses duplicate kinds, so ten items of one kind under this parts id still
		// add that flag only once.
		builder.Append( "SELECT DISTINCT " );
		builder.Append( COL_ITEMKINDFLG );
		builder.Append( " FROM " );
		builder.Append( TableName );
		builder.Append( " WHERE " );
		builder.Append( COL_PARTSID );
		builder.Append( "=" );
		builder.Append( partsId.ToString() );
		builder.Append( ";" );

		// The partsId goes into the SQL as its integer text, so no quoting or parameter binding is
		// needed for it.
		DataTable dataTable = mDb.ExecuteQuery( builder.ToString() );
		foreach( DataRow row in dataTable.Rows )
		{
			list.Add( GetIntValue( row , COL_ITEMKINDFLG ) );
		}
		
		return list;
	}
	
	/// <summary>
	/// Restricts the kind lookup to items that also appear in the normal shop table, through the
	/// shared join helper.
	/// </summary>
	public List<int> SelectItemKindFlagsFromPartsIdForNormalShop( int partsId )
	{
		string shopTableName = "NormalShopMaster";
		return SelectItemKindFlagsFromPartsIdAndShopTableName( partsId , shopTableName );
	}
	
	public List<int> SelectItemKindFlagsFromPartsIdForRareShop( int partsId )
	{
		string shopTableName = "RareShopMaster";
		return SelectItemKindFlagsFromPartsIdAndShopTableName( partsId , shopTableName );
	}
	
	/// <summary>
	/// The INNER JOIN on matching id keeps only master items that have a row in the given shop
	/// table; shopTableName is placed into the SQL as written, so callers must pass a real table
	/// name.
	/// </summary>
	private List<int> SelectItemKindFlagsFromPartsIdAndShopTableName( int partsId , string shopTableName )
	{
		List<int> list = new List<int>();
		
		var builder = new StringBuilder();
		builder.Append( "SELECT DISTINCT " );
		builder.Append( COL_ITEMKINDFLG );
		builder.Append( " FROM " );
		builder.Append( TableName );
		// An item listed twice in the shop table yields two joined rows, but DISTINCT still
		// returns its kind only once.
		builder.Append( " INNER JOIN " );
		builder.Append( shopTableName );
		builder.Append( " ON " );
		builder.Append( TableName ).Append( ".id" );
		builder.Append( "=" );
		builder.Append( shopTableName ).Append( ".id" );
		builder.Append( " WHERE " );
		// This column name is not prefixed with a table name, unlike the owned-item queries below.
		builder.Append( COL_PARTSID );
		builder.Append( "=" );
		builder.Append( partsId.ToString() );
		builder.Append( ";" );

		DataTable dataTable = mDb.ExecuteQuery( builder.ToString() );
		foreach( DataRow row in dataTable.Rows )
		{
			list.Add( GetIntValue( row , COL_ITEMKINDFLG ) );
		}
		
		return list;
	}
	
	/// <summary>
	/// Lists the distinct kinds of owned items under a parts id that can be sold, sorted ascending;
	/// owned items come from ItemCapture rows joined on itemId.
	/// </summary>
	public List<int> SelectItemKindFlagsFromPartsIdForSell( int partsId )
	{
		string captureTableName = "ItemCapture";

		List<int> list = new List<int>();
		
		var builder = new StringBuilder();
		builder.Append( "SELECT DISTINCT " );
		builder.Append( COL_ITEMKINDFLG );
		builder.Append( " FROM " );
		builder.Append( TableName );
		builder.Append( " INNER JOIN " );
		builder.Append( captureTableName );
		builder.Append( " ON " );
		builder.Append( TableName ).Append( ".id" );
		builder.Append( "=" );
		builder.Append( captureTableName ).Append( ".itemId" );
		builder.Append( " WHERE " );
		// The master table name is prefixed here because ItemCapture is in the same query.
		builder.Append( TableName ).Append( "." ).Append( COL_PARTSID );
		builder.Append( "=" );
		builder.Append( partsId.ToString() );
		builder.Append( " AND " );
		builder.Append( TableName ).Append( "." ).Append( COL_SELLABLEFLG );
		builder.Append( "=" );
		// Only items whose sellable flag is stored as 1 pass this filter.
		builder.Append( 1 );
		builder.Append( " AND " );
		builder.Append( captureTableName ).Append( "." ).Append( "equipmentId" );
		builder.Append( "=" );
		// Owned items with a nonzero equipmentId are excluded, so only rows whose equipmentId is 0
		// count toward the sell list.
		builder.Append( 0 );
		// Sorting on the kind flag gives a stable ascending order, for example kinds 3, 1, 3 come
		// back as 1, 3.
		builder.Append( " ORDER BY " );
		builder.Append( COL_ITEMKINDFLG );
		builder.Append( " ASC" );
		builder.Append( ";" );

		DataTable dataTable = mDb.ExecuteQuery( builder.ToString() );
		foreach( DataRow row in dataTable.Rows )
		{
			list.Add( GetIntValue( row , COL_ITEMKINDFLG ) );
		}
		
		return list;
	}
	
	/// <summary>
	/// Same join as the sell variant but without the sellable and equipmentId filters, so it lists
	/// the kinds of every owned item under the parts id.
	/// </summary>
	public List<int> SelectItemKindFlagsFromPartsIdForList( int partsId )
	{
		string captureTableName = "ItemCapture";

		List<int> list = new List<int>();
		
		var builder = new StringBuilder();
		builder.Append( "SELECT DISTINCT " );
		builder.Append( COL_ITEMKINDFLG );
		builder.Append( " FROM " );
		builder.Append( TableName );
		builder.Append( " INNER JOIN " );
		builder.Append( captureTableName );
		builder.Append( " ON " );
		builder.Append( TableName ).Append( ".id" );
		builder.Append( "=" );
		builder.Append( captureTableName ).Append( ".itemId" );
		builder.Append( " WHERE " );
		builder.Append( TableName ).Append( "." ).Append( COL_PARTSID );
		builder.Append( "=" );
		builder.Append( partsId.ToString() );
		// The order is ascending by kind flag, as in the sell query.
		builder.Append( " ORDER BY " );
		builder.Append( COL_ITEMKINDFLG );
		builder.Append( " ASC" );
		builder.Append( ";" );
		
		DataTable dataTable = mDb.ExecuteQuery( builder.ToString() );
		foreach( DataRow row in dataTable.Rows )
		{
			list.Add( GetIntValue( row , COL_ITEMKINDFLG ) );
		}
		
		return list;
	}
	
	/// <summary>
	/// アイテム情報取得
	/// </summary>
	/// <param name="itemKindFlag">Item kind flag.</param>
	public List<ItemMasterData> SelectFromItemKindFlagForNormalShop( int itemKindFlag )
	{
		string shopTableName = "NormalShopMaster";
		return SelectFromItemKindFlagAndShopTableName( itemKindFlag , shopTableName );
	}
	
	public List<ItemMasterData> SelectFromItemKindFlagForRareShop( int itemKindFlag )
	{
		string shopTableName = "RareShopMaster";
		return SelectFromItemKindFlagAndShopTableName( itemKindFlag , shopTableName );
	}
	
	/// <summary>
	/// Takes no kind flag and returns every master item that has a row in the medal shop table, in
	/// the order SQLite returns them.
	/// </summary>
	public List<ItemMasterData> SelectFromItemKindFlagForMedalShop()
	{
		string shopTableName = "MedalShopMaster";
		
		List<ItemMasterData> list = new List<ItemMasterData>();
		
		var builder = new StringBuilder();
		// SELECT * returns the columns of both tables, and PutData reads only the master column
		// names from each row.
		builder.Append( "SELECT * FROM " );
		builder.Append( TableName );
		builder.Append( " INNER JOIN " );
		builder.Append( shopTableName );
		builder.Append( " ON " );
		builder.Append( TableName ).Append( ".id" );
		builder.Append( "=" );
		builder.Append( shopTableName ).Append( ".id" );
		builder.Append( ";" );

		DataTable dataTable = mDb.ExecuteQuery( builder.ToString() );
		foreach( DataRow row in dataTable.Rows )
		{
			list.Add( PutData( row ) );
		}
		
		return list;
	}
	
	/// <summary>
	/// Returns the master data of items that are both in the given shop table and of the given
	/// kind; the result is empty when none match.
	/// </summary>
	private List<ItemMasterData> SelectFromItemKindFlagAndShopTableName( int itemKindFlag , string shopTableName )
	{
		List<ItemMasterData> list = new List<ItemMasterData>();
		
		var builder = new StringBuilder();
		builder.Append( "SELECT * FROM " );
		builder.Append( TableName );
		builder.Append( " INNER JOIN " );
		builder.Append( shopTableName );
		builder.Append( " ON " );
		builder.Append( TableName ).Append( ".id" );
		builder.Append( "=" );
		builder.Append( shopTableName ).Append( ".id" );
		builder.Append( " WHERE " );
		builder.Append( COL_ITEMKINDFLG );
		builder.Append( "=" );
		builder.Append( itemKindFlag.ToString() );
		builder.Append( ";" );

		DataTable dataTable = mDb.ExecuteQuery( builder.ToString() );
		foreach( DataRow row in dataTable.Rows )
		{
			list.Add( PutData( row ) );
		}
		
		return list;
	}
	
	/// <summary>
	/// Returns owned items of one kind that can be sold and whose equipmentId is 0, one
	/// HaveItemData per ItemCapture row.
	/// </summary>
	public List<HaveItemData> SelectFromItemKindFlagForSell( int itemKindFlag )
	{
		string captureTableName = "ItemCapture";
		
		List<HaveItemData> list = new List<HaveItemData>();
		
		var builder = new StringBuilder();
		builder.Append( "SELECT " );
		// The column list is spelled out so that id comes from ItemCapture, and it must keep every
		// name PutDataForHaveItemData reads.
		builder.Append( captureTableName ).Append( ".id" ).Append( ", " );
		builder.Append( TableName ).Append( ".nameId" ).Append( ", " );
		builder.Append( TableName ).Append( ".descriptionId" ).Append( ", " );
		builder.Append( TableName ).Append( ".iconId" ).Append( ", " );
		builder.Append( TableName ).Append( ".rank" ).Append( ", " );
		builder.Append( TableName ).Append( ".maxLevel" ).Append( ", " );
		builder.Append( TableName ).Append( ".partsId" ).Append( ", " );
		builder.Append( TableName ).Append( ".itemKindFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".value" ).Append( ", " );
		builder.Append( TableName ).Append( ".sellableFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".refineableFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".weightFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".twoHandedFlag" ).Append( ", " );
		builder.Append( TableName ).Append( ".rareFlg" ).Append( ", " );
		// These ItemCapture columns fill the owned-item fields of HaveItemData.
		builder.Append( captureTableName ).Append( ".itemId" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".level" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".num" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".equipmentId" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".equipmentPartsId" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".enchantIds" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".enchantLevels" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".lockFlg" );
		builder.Append( " FROM " );
		builder.Append( TableName );
		builder.Append( " INNER JOIN " );
		builder.Append( captureTableName );
		builder.Append( " ON " );
		builder.Append( TableName ).Append( ".id" );
		builder.Append( "=" );
		builder.Append( captureTableName ).Append( ".itemId" );
		// The kind and sellable filters use master columns, and the equipmentId filter uses the
		// capture column.
		builder.Append( " WHERE " );
		builder.Append( COL_ITEMKINDFLG );
		builder.Append( "=" );
		builder.Append( itemKindFlag.ToString() );
		builder.Append( " AND " );
		builder.Append( TableName ).Append( "." ).Append( COL_SELLABLEFLG );
		builder.Append( "=" );
		builder.Append( 1 );
		builder.Append( " AND " );
		builder.Append( captureTableName ).Append( "." ).Append( "equipmentId" );
		builder.Append( "=" );
		builder.Append( 0 );
		// Rows come back grouped by item id and, within an item, by rising level; for example item
		// 5 at levels 3 and 1 and item 2 at level 7 come back as (2,7), (5,1), (5,3).
		builder.Append( " ORDER BY " );
		builder.Append( captureTableName ).Append( ".itemId" );
		builder.Append( " ASC, " );
		builder.Append( captureTableName ).Append( ".level" );
		builder.Append( " ASC" );
		builder.Append( ";" );

		DataTable dataTable = mDb.ExecuteQuery( builder.ToString() );
		foreach( DataRow row in dataTable.Rows )
		{
			list.Add( PutDataForHaveItemData( row ) );
		}
		
		return list;
	}
	
	/// <summary>
	/// Lists every owned item of one kind, including items with a nonzero equipmentId and items
	/// that cannot be sold.
	/// </summary>
	public List<HaveItemData> SelectFromItemKindFlagForList( int itemKindFlag )
	{
		string captureTableName = "ItemCapture";
		
		List<HaveItemData> list = new List<HaveItemData>();
		
		var builder = new StringBuilder();
		builder.Append( "SELECT " );
		builder.Append( captureTableName ).Append( ".id" ).Append( ", " );
		builder.Append( TableName ).Append( ".nameId" ).Append( ", " );
		builder.Append( TableName ).Append( ".descriptionId" ).Append( ", " );
		builder.Append( TableName ).Append( ".iconId" ).Append( ", " );
		builder.Append( TableName ).Append( ".rank" ).Append( ", " );
		builder.Append( TableName ).Append( ".maxLevel" ).Append( ", " );
		builder.Append( TableName ).Append( ".partsId" ).Append( ", " );
		builder.Append( TableName ).Append( ".itemKindFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".value" ).Append( ", " );
		builder.Append( TableName ).Append( ".sellableFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".refineableFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".weightFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".twoHandedFlag" ).Append( ", " );
		builder.Append( TableName ).Append( ".rareFlg" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".itemId" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".level" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".num" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".equipmentId" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".equipmentPartsId" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".enchantIds" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".enchantLevels" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".lockFlg" );
		builder.Append( " FROM " );
		builder.Append( TableName );
		builder.Append( " INNER JOIN " );
		builder.Append( captureTableName );
		builder.Append( " ON " );
		builder.Append( TableName ).Append( ".id" );
		builder.Append( "=" );
		builder.Append( captureTableName ).Append( ".itemId" );
		builder.Append( " WHERE " );
		builder.Append( COL_ITEMKINDFLG );
		builder.Append( "=" );
		builder.Append( itemKindFlag.ToString() );
		// Two extra sort keys follow item id and level, so otherwise identical owned items are
		// ordered by equipmentId and then equipmentPartsId.
		builder.Append( " ORDER BY " );
		builder.Append( captureTableName ).Append( ".itemId" );
		builder.Append( " ASC, " );
		builder.Append( captureTableName ).Append( ".level" );
		builder.Append( " ASC, " );
		builder.Append( captureTableName ).Append( ".equipmentId" );
		builder.Append( " ASC, " );
		builder.Append( captureTableName ).Append( ".equipmentPartsId" );
		builder.Append( " ASC" );
		builder.Append( ";" );

		DataTable dataTable = mDb.ExecuteQuery( builder.ToString() );
		foreach( DataRow row in dataTable.Rows )
		{
			list.Add( PutDataForHaveItemData( row ) );
		}
		
		return list;
	}
	
	/// <summary>
	/// Returns owned items of one kind whose equipmentId is 0 and whose weight flag is at most
	/// weightFlgMax, then drops certain items depending on raceId in code after the query.
	/// </summary>
	public List<HaveItemData> SelectFromItemKindFlagForChangeEquip( int itemKindFlag , int weightFlgMax , int raceId )
	{
		string captureTableName = "ItemCapture";
		
		List<HaveItemData> list = new List<HaveItemData>();
		
		var builder = new StringBuilder();
		builder.Append( "SELECT " );
		builder.Append( captureTableName ).Append( ".id" ).Append( ", " );
		builder.Append( TableName ).Append( ".nameId" ).Append( ", " );
		builder.Append( TableName ).Append( ".descriptionId" ).Append( ", " );
		builder.Append( TableName ).Append( ".iconId" ).Append( ", " );
		builder.Append( TableName ).Append( ".rank" ).Append( ", " );
		builder.Append( TableName ).Append( ".maxLevel" ).Append( ", " );
		builder.Append( TableName ).Append( ".partsId" ).Append( ", " );
		builder.Append( TableName ).Append( ".itemKindFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".value" ).Append( ", " );
		builder.Append( TableName ).Append( ".sellableFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".refineableFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".weightFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".twoHandedFlag" ).Append( ", " );
		builder.Append( TableName ).Append( ".rareFlg" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".itemId" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".level" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".num" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".equipmentId" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".equipmentPartsId" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".enchantIds" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".enchantLevels" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".lockFlg" );
		builder.Append( " FROM " );
		builder.Append( TableName );
		builder.Append( " INNER JOIN " );
		builder.Append( captureTableName );
		builder.Append( " ON " );
		builder.Append( TableName ).Append( ".id" );
		builder.Append( "=" );
		builder.Append( captureTableName ).Append( ".itemId" );
		builder.Append( " WHERE " );
		builder.Append( COL_ITEMKINDFLG );
		builder.Append( "=" );
		builder.Append( itemKindFlag.ToString() );
		builder.Append( " AND " );
		builder.Append( captureTableName ).Append( "." ).Append( "equipmentId" );
		builder.Append( "=" );
		builder.Append( 0 );
		builder.Append( " AND " );
		// A plain numeric comparison, so with weightFlgMax 2 items with weight flags 0, 1 and 2
		// pass and 3 does not.
		builder.Append( TableName ).Append( "." ).Append( COL_WEIGHTFLG );
		builder.Append( "<=" );
		builder.Append( weightFlgMax );
		builder.Append( " ORDER BY " );
		builder.Append( captureTableName ).Append( ".itemId" );
		builder.Append( " ASC, " );
		builder.Append( captureTableName ).Append( ".level" );
		builder.Append( " ASC" );
		builder.Append( ";" );

		DataTable dataTable = mDb.ExecuteQuery( builder.ToString() );
		foreach( DataRow row in dataTable.Rows )
		{
			// The race filter runs in C# on each mapped row, after SQL has already applied kind,
			// equipmentId and weight.
			var itemCaptureData = PutDataForHaveItemData( row );
			// A row is skipped only when its rank is 13 and its itemId is one of the seven listed
			// ids while raceId differs from the id paired with it; for example, rank 13 itemId 20
			// is kept for raceId 4 and skipped for raceId 3, and any row of another rank is kept
			// whatever its itemId.
			if( itemCaptureData.rank == 13 && (
				itemCaptureData.itemId == 20 && raceId != 4 ||
				itemCaptureData.itemId == 66 && raceId != 1 ||
				itemCaptureData.itemId == 165 && raceId != 7 ||
				itemCaptureData.itemId == 214 && raceId != 6 ||
				itemCaptureData.itemId == 262 && raceId != 3 ||
				itemCaptureData.itemId == 316 && raceId != 5 ||
				itemCaptureData.itemId == 367 && raceId != 2 ) ) continue;
			list.Add( itemCaptureData );
		}
		
		return list;
	}
	
	/// <summary>
	/// Looks up the owned item stored under one equipmentId and equipmentPartsId pair and returns
	/// it as HaveItemData, or null when there is none.
	/// </summary>
	public HaveItemData SelectFromEquipmentIdAndEquipmentPartsId( int equipmentId , int equipmentPartsId )
	{
		string captureTableName = "ItemCapture";
		
		var builder = new StringBuilder();
		builder.Append( "SELECT " );
		builder.Append( captureTableName ).Append( ".id" ).Append( ", " );
		builder.Append( TableName ).Append( ".nameId" ).Append( ", " );
		builder.Append( TableName ).Append( ".descriptionId" ).Append( ", " );
		builder.Append( TableName ).Append( ".iconId" ).Append( ", " );
		builder.Append( TableName ).Append( ".rank" ).Append( ", " );
		builder.Append( TableName ).Append( ".maxLevel" ).Append( ", " );
		builder.Append( TableName ).Append( ".partsId" ).Append( ", " );
		builder.Append( TableName ).Append( ".itemKindFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".value" ).Append( ", " );
		builder.Append( TableName ).Append( ".sellableFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".refineableFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".weightFlg" ).Append( ", " );
		builder.Append( TableName ).Append( ".twoHandedFlag" ).Append( ", " );
		builder.Append( TableName ).Append( ".rareFlg" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".itemId" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".level" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".num" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".equipmentId" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".equipmentPartsId" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".enchantIds" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".enchantLevels" ).Append( ", " );
		builder.Append( captureTableName ).Append( ".lockFlg" );
		builder.Append( " FROM " );
		builder.Append( TableName );
		builder.Append( " INNER JOIN " );
		builder.Append( captureTableName );
		builder.Append( " ON " );
		builder.Append( TableName ).Append( ".id" );
		builder.Append( "=" );
		builder.Append( captureTableName ).Append( ".itemId" );
		builder.Append( " WHERE " );
		// Both filters are on ItemCapture columns.
		builder.Append( captureTableName ).Append( ".equipmentId" );
		builder.Append( "=" );
		builder.Append( equipmentId.ToString() );
		builder.Append( " AND " );
		builder.Append( captureTableName ).Append( "." ).Append( "equipmentPartsId" );
		builder.Append( "=" );
		builder.Append( equipmentPartsId );
		builder.Append( ";" );

		DataTable dataTable = mDb.ExecuteQuery( builder.ToString() );
		// An empty result returns null, so callers must check for null before using the result.
		if( 0 == dataTable.Rows.Count ) return null;

		// Only the first row is mapped; any further rows with the same pair are ignored.
		return PutDataForHaveItemData( dataTable[ 0 ] );
	}
	
	/// <summary>
	/// Returns the master items of one rank, with rareFlg deciding the rare filter: 0 adds rareFlg
	/// equal to the false value, 1 adds no filter, and any other number adds rareFlg equal to the
	/// true value.
	/// </summary>
	public List<ItemMasterData> SelectFromItemRank( int rank , int rareFlg )
	{
		List<ItemMasterData> list = new List<ItemMasterData>();
		
		var builder = new StringBuilder();
		builder.Append( "SELECT * FROM " );
		builder.Append( TableName );
		builder.Append( " WHERE " );
		builder.Append( COL_RANK );
		builder.Append( "=" );
		builder.Append( rank );
		
		// For example rank 3 with rareFlg 0 builds "... WHERE rank=3 AND rareFlg=" followed by
		// DB_VALUE_FALSE, while rareFlg 1 stops after "rank=3".
		if( 0 == rareFlg )
		{
			builder.Append( " AND " );
			builder.Append( COL_RAREFLG );
			builder.Append( "=" );
			builder.Append( DbDefine.DB_VALUE_FALSE );
		}
		else if( 1 != rareFlg )
		{
			// This branch is reached for every rareFlg other than 0 and 1, such as 2 or -1.
			builder.Append( " AND " );
			builder.Append( COL_RAREFLG );
			builder.Append( "=" );
			builder.Append( DbDefine.DB_VALUE_TRUE );
		}
		
		// The semicolon is added last, after any optional rare filter has been appended.
		builder.Append( ";" );

		DataTable dataTable = mDb.ExecuteQuery( builder.ToString() );
		// Rows are mapped with PutData in the order SQLite returns them, since the query has no
		// ORDER BY.
		foreach( DataRow row in dataTable.Rows )
		{
			list.Add( PutData( row ) );
		}
		
		return list;
	}
}

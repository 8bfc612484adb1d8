/*
 * Stores held items in the ItemCapture SQLite table, one row per stack or unit, with item id,
 * level, count, equipment ids, enchant strings and a lock flag. Every write goes through Update,
 * which clamps the count and issues a REPLACE keyed by id, so adding, migrating and renumbering
 * all reuse it. AddCaptureData picks new ids as row count plus one, which only avoids collisions
 * while ids run 1..n, and ResetAllIds restores that numbering after rows are deleted. MargeData
 * copies rows from an older database and splits stacks when the old version is 1. The select
 * methods read rows back, some of them joined with the item and spec masters.
 */
using System.Collections.Generic;
using System.Text;

public class ItemCaptureTable : AbstractDbTable<ItemCaptureData>
{
	/// <summary>
	/// Only forwards the database handle to the base class; every query below runs through the
	/// base's mDb.
	/// </summary>
	public ItemCaptureTable(ref SqliteDatabase db) : base(ref db){}

	#region Column name

	/// <summary>
	/// These column names are used by PutData and the WHERE clauses, so they must match the
	/// ItemCapture schema.
	/// </summary>
	private readonly static string COL_ID = "id";
	private readonly static string COL_ITEMID = "itemId";
	private readonly static string COL_LEVEL = "level";
	private readonly static string COL_NUM = "num";
	private readonly static string COL_EQUIPMENTID = "equipmentId";
	private readonly static string COL_EQUIPMENTPARTSID = "equipmentPartsId";
	private readonly static string COL_ENCHANTIDS = "enchantIds";
	private readonly static string COL_ENCHANTLEVELS = "enchantLevels";
	private readonly static string COL_LOCKFLG = "lockFlg";

	#endregion

	#region Abstract

	protected override string TableName {
		get {
			return "ItemCapture";
		}
	}

	/// <summary>
	/// Logs every row between start and end markers, using each row's own detail print.
	/// </summary>
	public void DebugPrintDetail(){
		MyLib.Log.I("===== Have Item Log Start =====");
		foreach(var iter in SelectAll()){
			iter.DebugPrintDetail();
		}
		MyLib.Log.I("===== Have Item Log  End  =====");
	}

	/// <summary>
	/// Fills this table from the old database's ItemCapture table. Version 1 rows are reshaped;
	/// rows from any other version are copied one by one.
	/// </summary>
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb){

		// 合体
		if(oldDbVersion == 1){
			// Version 1 rows get fresh ids from 1 upward in read order, and their enchants and
			// lock are reset. Item ids below 1201 are split into one row per unit, while the
			// others stay as one stacked row. For example, old rows (itemId 100, num 3) then
			// (itemId 1500, num 5) become ids 1, 2 and 3 with num 1 each, then id 4 with num 5.
			ItemCaptureTable table = new ItemCaptureTable(ref oldDb);
			int count = 1;
			foreach(var iter in table.SelectAll()){
				// One object is reused for every split row. This works because Update writes it
				// out immediately, before id and num change for the next row.
				ItemCaptureData data = new ItemCaptureData();
				data.itemId = iter.itemId;
				data.level = iter.level;
				data.equipmentId = iter.equipmentId;
				data.equipmentPartsId = iter.equipmentPartsId;
				data.enchantIds = string.Empty;
				data.enchantLevels = string.Empty;
				data.lockFlg = false;

				if(data.itemId < 1201){
					for(int i=0; i<iter.num; i++){
						data.id = count;
						data.num = 1;
						Update(data);
						count += 1;
					}
				}else{
					data.id = count;
					data.num = iter.num;
					Update(data);
					count += 1;
				}
			}
		}else{
			// Copied rows still go through Update, so ids at or below the invalid id are dropped
			// and counts are clamped.
			ItemCaptureTable table = new ItemCaptureTable(ref oldDb);
			foreach(var iter in table.SelectAll()){
				Update(iter);
			}
		}
	}

	/// <summary>
	/// Writes one row, inserting it or replacing the existing row with the same primary key. Ids at
	/// or below DB_INVALID_PRIMARY_ID are skipped without any write or error.
	/// </summary>
	public override void Update(ItemCaptureData data){
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID){
			return;
		}

		// Clamps the count into 0..MAX_ITEM_NUM before writing. For example, -3 is stored as 0,
		// and anything above the cap is stored as the cap, so the surplus is lost.
		if(data.num < 0){
			data.num = 0;
		}else if(data.num > (int)MyLib.Define.MAX_ITEM_NUM){
			data.num = (int)MyLib.Define.MAX_ITEM_NUM;
		}

		StringBuilder builder = new StringBuilder();
		// The VALUES list is positional: id, itemId, level, num, equipmentId, equipmentPartsId,
		// enchantIds, enchantLevels, lockFlg. The table's column order must match it exactly.
		builder.Append("REPLACE INTO ");
		builder.Append(TableName);
		builder.Append(" VALUES(");
		builder.Append(data.id);
		builder.Append(",");
		builder.Append(data.itemId);
		builder.Append(",");
		builder.Append(data.level);
		builder.Append(",");
		builder.Append(data.num);
		builder.Append(",");
		builder.Append(data.equipmentId);
		builder.Append(",");
		builder.Append(data.equipmentPartsId);
		builder.Append(",");
		// Strings are quoted with their embedded quotes doubled. A null string appends nothing, so
		// it is stored as an empty string.
		builder.Append("'");
		builder.Append(EscapeSqlString(data.enchantIds));
		builder.Append("'");
		builder.Append(",");
		builder.Append("'");
		builder.Append(EscapeSqlString(data.enchantLevels));
		builder.Append("'");
		builder.Append(",");
		// The lock flag is stored as the DbDefine true or false value.
		builder.Append((data.lockFlg == true) ? DbDefine.DB_VALUE_TRUE : DbDefine.DB_VALUE_FALSE);
		builder.Append(");");
		mDb.ExecuteNonQuery(builder.ToString());
	}

	/// <summary>
	/// Doubles each single quote so that text such as it's becomes it''s inside a SQL literal; null
	/// passes through unchanged.
	/// </summary>
	private static string EscapeSqlString(string value){
		return (value == null) ? null : value.Replace("'", "''");
	}

	/// <summary>
	/// Builds a record from a result row by column name, so the row must carry every ItemCapture
	/// column.
	/// </summary>
	protected override ItemCaptureData PutData(DataRow row){
		var data = new ItemCaptureData{
			id = GetIntValue(row, COL_ID),
			itemId = GetIntValue(row, COL_ITEMID),
			level = GetIntValue(row, COL_LEVEL),
			num = GetIntValue(row, COL_NUM),
			equipmentId = GetIntValue(row, COL_EQUIPMENTID),
			equipmentPartsId = GetIntValue(row, COL_EQUIPMENTPARTSID),
			enchantIds = GetStringValue(row, COL_ENCHANTIDS),
			enchantLevels = GetStringValue(row, COL_ENCHANTLEVELS),
			lockFlg = GetBoolValue(row, COL_LOCKFLG),
		};
		return data;
	}

	/// <summary>
	/// 装備してないものを探す
	/// </summary>
	public ItemCaptureData SelectFromItemIdAndLevelWhereNoEquip(int itemId, int level){
		// Only rows with equipmentId 0, meaning not equipped, can match. When several rows match,
		// the first returned row is used; when none match, the result is null.
		StringBuilder builder = new StringBuilder();
		builder.Append("SELECT * FROM ");
		builder.Append(TableName);
		builder.Append(" WHERE ");
		builder.Append(COL_ITEMID);
		builder.Append("=");
		builder.Append(itemId);
		builder.Append(" AND ");
		builder.Append(COL_LEVEL);
		builder.Append("=");
		builder.Append(level);
		builder.Append(" AND ");
		builder.Append(COL_EQUIPMENTID);
		builder.Append("=");
		builder.Append(0);
		builder.Append(";");

		var data = mDb.ExecuteQuery(builder.ToString());
		if(data.Rows.Count == 0){
			
			return null;
		}
		return PutData(data[0]);
	}

	/// <summary>
	/// Returns every row with this item id, equipped or not, or an empty list if there are none.
	/// </summary>
	public List<ItemCaptureData> SelectFromItemId(int itemId){
		List<ItemCaptureData> result = new List<ItemCaptureData>();
		StringBuilder builder = new StringBuilder();
		builder.Append("SELECT * FROM ");
		builder.Append(TableName);
		builder.Append(" WHERE ");
		builder.Append(COL_ITEMID);
		builder.Append("=");
		builder.Append(itemId);
		builder.Append(";");
		
		var data = mDb.ExecuteQuery(builder.ToString());
		foreach(DataRow row in data.Rows){
			result.Add(PutData(row));
		}
		return result;
	}

	/// <summary>
	/// Totals num over all rows of the item. For example, three split rows of 1 plus a stack of 5
	/// give 8, and the total can exceed MAX_ITEM_NUM because the cap applies per row.
	/// </summary>
	public int GetCaptureItemNum(int itemId){
		List<ItemCaptureData> list = SelectFromItemId(itemId);
		int result = 0;
		foreach(var iter in list){
			result = result + iter.num;
		}
		return result;
	}
	
	/// <summary>
	/// Looks up the row held in the given part of the given equipment, using the base class's
	/// two-column select.
	/// </summary>
	public ItemCaptureData SelectFromEquipmentIds(int equipmentId, int equipmentPartsId){
		return SelectFromPrimaryAndSecondaryKey(COL_EQUIPMENTID, COL_EQUIPMENTPARTSID, equipmentId, equipmentPartsId);
	}

	/// <summary>
	/// Returns every row assigned to this equipment, sorted by part id in ascending order.
	/// </summary>
	public List<ItemCaptureData> SelectFromEquipmentId(int equipmentId){
		List<ItemCaptureData> result = new List<ItemCaptureData>();
		StringBuilder builder = new StringBuilder();
		builder.Append("SELECT * FROM ");
		builder.Append(TableName);
		builder.Append(" WHERE ");
		builder.Append(COL_EQUIPMENTID);
		builder.Append("=");
		builder.Append(equipmentId);
		builder.Append(" ORDER BY " + COL_EQUIPMENTPARTSID);
		builder.Append(" ASC");
		builder.Append(";");
		
		var data = mDb.ExecuteQuery(builder.ToString());
		foreach(DataRow row in data.Rows){
			result.Add(PutData(row));
		}
		return result;
	}

	/// <summary>
	/// The inner join on itemId leaves out held rows whose item has no ItemMaster entry. Each
	/// result copies the held fields through PutData and adds rank and itemKindFlg from the master.
	/// </summary>
	public List<ItemCaptureDataWithMaster> SelectAllWithMaster(){
		string itemMasterName = "ItemMaster";
		List<ItemCaptureDataWithMaster> result = new List<ItemCaptureDataWithMaster>();
		StringBuilder builder = new StringBuilder();
		builder.Append("SELECT ");
		builder.Append(TableName).Append(".id").Append(", ");
		builder.Append(TableName).Append(".itemId").Append(", ");
		builder.Append(TableName).Append(".level").Append(", ");
		builder.Append(TableName).Append(".num").Append(", ");
		builder.Append(TableName).Append(".equipmentId").Append(", ");
		builder.Append(TableName).Append(".equipmentPartsId").Append(", ");
		builder.Append(TableName).Append(".enchantIds").Append(", ");
		builder.Append(TableName).Append(".enchantLevels").Append(", ");
		builder.Append(TableName).Append(".lockFlg").Append(", ");
		builder.Append(itemMasterName).Append(".rank").Append(", ");
		builder.Append(itemMasterName).Append(".itemKindFlg");
		builder.Append(" FROM ");
		builder.Append(TableName);
		builder.Append(" INNER JOIN ");
		builder.Append(itemMasterName);
		builder.Append(" ON ");
		builder.Append(TableName).Append(".itemId");
		builder.Append("=");
		builder.Append(itemMasterName).Append(".id");
		builder.Append(";");
		
		var data = mDb.ExecuteQuery(builder.ToString());
		foreach(DataRow row in data.Rows){
			var select = PutData(row);
			var have = new ItemCaptureDataWithMaster();
			have.id = select.id;
			have.itemId = select.itemId;
			have.level = select.level;
			have.num = select.num;
			have.equipmentId = select.equipmentId;
			have.equipmentPartsId = select.equipmentPartsId;
			have.enchantIds = select.enchantIds;
			have.enchantLevels = select.enchantLevels;
			have.lockFlg = select.lockFlg;

			have.rank = GetIntValue(row, "rank");
			have.itemKindFlg = GetIntValue(row, "itemKindFlg");

			result.Add(have);
		}
		return result;
	}

	/// <summary>
	/// Joins each row to the ItemSpecMaster entry with the same id and the same level, so a row is
	/// left out when its level has no spec row. Results are sorted by part id.
	/// </summary>
	public List<ItemCaptureDataWithSpec> SelectFromEquipmentIdWithSpec(int equipmentId) {
		string itemSpecMasterTableName = "ItemSpecMaster";
		List<ItemCaptureDataWithSpec> result = new List<ItemCaptureDataWithSpec>();
		StringBuilder builder = new StringBuilder();
		builder.Append("SELECT ");
		builder.Append(TableName).Append(".id").Append(", ");
		builder.Append(TableName).Append(".itemId").Append(", ");
		builder.Append(TableName).Append(".level").Append(", ");
		builder.Append(TableName).Append(".num").Append(", ");
		builder.Append(TableName).Append(".equipmentId").Append(", ");
		builder.Append(TableName).Append(".equipmentPartsId").Append(", ");
		builder.Append(TableName).Append(".enchantIds").Append(", ");
		builder.Append(TableName).Append(".enchantLevels").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".elementsId").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".hp").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".str").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".vit").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".intl").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".agi").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".dex").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".luk").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".fireRes").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".waterRes").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".thunderRes").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".windRes").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".earthRes").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".lightRes").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".darkRes").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".poisonRes").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".paralysisRes").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".blindRes").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".sleepRes").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".panicRes").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".silentRes").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".deathRes").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".avoidRate").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".counterRate").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".magicAvoidRate").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".magicCounterRate").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".criticalRate").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".activeSkillIds").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".activeSkillLevels").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".passiveSkilIds").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".passiveSkilLevels").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".specialTargetCoefOne").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".specialTargetCoefTwo").Append(", ");
		builder.Append(itemSpecMasterTableName).Append(".specialTargetCoefThree");
		builder.Append(" FROM ");
		builder.Append(TableName);
		builder.Append(" INNER JOIN ");
		builder.Append(itemSpecMasterTableName);
		builder.Append(" ON ");
		builder.Append(TableName).Append(".itemId");
		builder.Append("=");
		builder.Append(itemSpecMasterTableName).Append(".id");
		builder.Append(" AND ");
		builder.Append(TableName).Append(".level");
		builder.Append("=");
		builder.Append(itemSpecMasterTableName).Append(".level");
		builder.Append(" WHERE ");
		builder.Append(TableName).Append(".equipmentId");
		builder.Append("=");
		builder.Append(equipmentId);
		builder.Append(" ORDER BY " + TableName).Append(".equipmentPartsId");
		builder.Append(" ASC");
		builder.Append(";");
		
		// Fields are read one by one rather than through PutData because lockFlg is not selected,
		// so lockFlg is never filled from the database on these results.
		var data = mDb.ExecuteQuery(builder.ToString());
		foreach(DataRow row in data.Rows){
			ItemCaptureDataWithSpec have = new ItemCaptureDataWithSpec();
			have.id = GetIntValue(row, "id");
			have.itemId = GetIntValue(row, "itemId");
			have.level = GetIntValue(row, "level");
			have.num = GetIntValue(row, "num");
			have.equipmentId = GetIntValue(row, "equipmentId");
			have.equipmentPartsId = GetIntValue(row, "equipmentPartsId");
			have.enchantIds = GetStringValue(row, "enchantIds");
			have.enchantLevels = GetStringValue(row, "enchantLevels");
			have.elementsId = GetIntValue(row, "elementsId");
			have.hp = GetIntValue(row, "hp");
			have.str = GetIntValue(row, "str");
			have.vit = GetIntValue(row, "vit");
			have.intl = GetIntValue(row, "intl");
			have.agi = GetIntValue(row, "agi");
			have.dex = GetIntValue(row, "dex");
			have.luk = GetIntValue(row, "luk");
			have.fireRes = GetIntValue(row, "fireRes");
			have.waterRes = GetIntValue(row, "waterRes");
			have.thunderRes = GetIntValue(row, "thunderRes");
			have.windRes = GetIntValue(row, "windRes");
			have.earthRes = GetIntValue(row, "earthRes");
			have.lightRes = GetIntValue(row, "lightRes");
			have.darkRes = GetIntValue(row, "darkRes");
			have.poisonRes = GetIntValue(row, "poisonRes");
			have.paralysisRes = GetIntValue(row, "paralysisRes");
			have.blindRes = GetIntValue(row, "blindRes");
			have.sleepRes = GetIntValue(row, "sleepRes");
			have.panicRes = GetIntValue(row, "panicRes");
			have.silentRes = GetIntValue(row, "silentRes");
			have.deathRes = GetIntValue(row, "deathRes");
			have.avoidRate = GetIntValue(row, "avoidRate");
			have.counterRate = GetIntValue(row, "counterRate");
			have.magicAvoidRate = GetIntValue(row, "magicAvoidRate");
			have.magicCounterRate = GetIntValue(row, "magicCounterRate");
			have.criticalRate = GetIntValue(row, "criticalRate");
			have.activeSkillIds = GetStringValue(row, "activeSkillIds");
			have.activeSkillLevels = GetStringValue(row, "activeSkillLevels");
			have.passiveSkilIds = GetStringValue(row, "passiveSkilIds");
			have.passiveSkilLevels = GetStringValue(row, "passiveSkilLevels");
			have.specialTargetCoefOne = GetIntValue(row, "specialTargetCoefOne");
			have.specialTargetCoefTwo = GetIntValue(row, "specialTargetCoefTwo");
			have.specialTargetCoefThree = GetIntValue(row, "specialTargetCoefThree");
			result.Add(have);
		}
		return result;
	}

	/// <summary>
	/// Renumbers ids without tracking any particular row, and the returned id is discarded.
	/// </summary>
	public void ResetAllIds(){
		ResetAllIds(0);
	}
	
	/// <summary>
	/// Compacts ids to 1..n and returns the id that the row with id oldId ends up with. A front
	/// cursor steps past rows whose id already equals their position, and at each gap the last
	/// unmoved row from the back takes that position. For example, if SelectAll yields ids 1, 2, 5,
	/// 7, positions 1 and 2 match, id 7 moves to 3, then id 5 moves to 4; with oldId 7 the result
	/// is 3. If the oldId row is not moved, oldId is returned unchanged.
	/// </summary>
	public int ResetAllIds(int oldId){
		int newId = oldId;
		var list = SelectAll().ToArray();
		int checkedCount = 0;
		int endCount = list.Length - 1;
		for(int i=0; i<list.Length; i++){
			ItemCaptureData data = list[checkedCount];
			int currentId = i + 1;
			
			// A gap is filled by deleting the back row under its old id and then writing it under
			// this position's id.
			if(data.id != currentId){
				ItemCaptureData oldData = list[endCount];

				// 古いのが最後だったら更新
				if(oldData.id == oldId){
					newId = currentId;
				}

				DeleteFromPrimaryKey(oldData.id);
				oldData.id = currentId;
				Update(oldData);

				endCount--;
			}else{
				checkedCount++;
			}
		}
		return newId;
	}

	/// <summary>
	/// Adds num units of an item at one level. Kinds equal to DB_OTHER_ITEM_KIND_FLG stack into a
	/// single unequipped row per item and level; every other kind gets one row per unit.
	/// </summary>
	public void AddCaptureData(int itemId, int level, int num, int itemKindFlg, string enchantIds, string enchantLevels) {
		ItemCaptureData captureData;
		if (itemKindFlg == MyLib.Define.DB_OTHER_ITEM_KIND_FLG) {
			// アイテムでまとめられる場合
			captureData = SelectFromItemIdAndLevelWhereNoEquip(itemId, level);
			// A new stack takes id row count plus one. On an existing stack only the count grows,
			// and its stored enchant strings are kept.
			if (captureData == null) {
				captureData = new ItemCaptureData();
				captureData.id = SelectAll().Count + 1;
				captureData.itemId = itemId;
				captureData.level = level;
				captureData.equipmentId = 0;
				captureData.equipmentPartsId = 0;
				captureData.enchantIds = enchantIds;
				captureData.enchantLevels = enchantLevels;
			}
			captureData.num += num;
			Update(captureData);
		} else {
			// 装備品の場合IDが割られるので、num分ループさせる
			int id = SelectAll().Count + 1;
			for (int i = 0; i < num; ++i) {
				captureData = new ItemCaptureData();
				captureData.id = id + i;
				captureData.itemId = itemId;
				captureData.level = level;
				captureData.equipmentId = 0;
				captureData.equipmentPartsId = 0;
				captureData.enchantIds = enchantIds;
				captureData.enchantLevels = enchantLevels;
				captureData.num = 1;
				Update(captureData);
			}
		}
	}
	#endregion
}

/// <summary>
/// Holds rows of the NormalShopMaster table as three integers, id, level and num, and writes and
/// reads them through SQL; DebugPrint logs one record on a single line.
/// </summary>
public class NormalShopMasterData : AbstractData {
    public int id;
    public int level;
    public int num;

    public void DebugPrint() {
        UnityEngine.Debug.Log("NormalShopMasterData " +
            "id=" + id + ", " +
            "level=" + level + ", " +
            "num=" + num
        );
    }
}

/// <summary>
/// Its MargeData is empty, so a database update leaves this table as it is in the new file.
/// </summary>
public class NormalShopMasterTable : AbstractDbTable<NormalShopMasterData> {

    public NormalShopMasterTable(ref SqliteDatabase db) : base(ref db) {}

    protected override string TableName {
        get {
            return "NormalShopMaster";
        }
    }
    
    private static readonly string COL_ID = "id";
    private static readonly string COL_LEVEL = "level";
    private static readonly string COL_NUM = "num";

    //マージ
    public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb) { }

    //Write
    public override void Update(NormalShopMasterData data) {
        // Records with an id at or below DbDefine.DB_INVALID_PRIMARY_ID are skipped without any
        // error or return value.
        if (data.id <= DbDefine.DB_INVALID_PRIMARY_ID) {
            return;
        }
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // REPLACE INTO replaces any row that conflicts on a unique key, or inserts a new one; for
        // example it builds REPLACE INTO NormalShopMaster VALUES(3,10,2);. The values are
        // positional, so they must follow the table's column order of id, level, num.
        sb.Append("REPLACE INTO ");
        sb.Append(TableName);
        sb.Append(" VALUES(");
        sb.Append(data.id);
        sb.Append(",");
        sb.Append(data.level);
        sb.Append(",");
        sb.Append(data.num);
        sb.Append(");");
        mDb.ExecuteNonQuery(sb.ToString());
    }

    //Read
    protected override NormalShopMasterData PutData(DataRow row) {
        // Rebuilds a record by column name, so the order of columns in the row does not matter
        // here.
        var d = new NormalShopMasterData();
        d.id = GetIntValue(row, COL_ID);
        d.level = GetIntValue(row, COL_LEVEL);
        d.num = GetIntValue(row, COL_NUM);
        return d;
    }
}

/// <summary>
/// Stores and merges integer records, keyed by id, in the OmakeDungeonBonusCapture table. The data
/// class holds the 27 integer columns as public fields and can log them, and the table class maps
/// between those fields and SQL rows. Update builds a literal SQL statement, choosing INSERT or
/// UPDATE by first looking up the id. PutData reads a row back through the column-name constants.
/// During a database update, MargeData reads every row from the old file and writes each one into
/// the current file through Update, so old values win for matching ids.
/// </summary>
public class OmakeDungeonBonusCaptureData : AbstractData {
    /// <summary>
    /// Primary key. Update ignores records whose id is at or below DbDefine.DB_INVALID_PRIMARY_ID,
    /// so a new object whose id is left at 0 is written only if that constant is below 0.
    /// </summary>
    public int id;
    /// <summary>
    /// Each field maps to the column of the same name, and the field order matches the positional
    /// VALUES order in Update's INSERT.
    /// </summary>
    public int remainderTurn;
    public int restNum;
    public int firstHeal;
    public int enemyMaxHp;
    public int returnExp;
    public int hp;
    public int str;
    public int vit;
    public int intl;
    public int agi;
    public int dex;
    public int luk;
    public int fireRes;
    public int waterRes;
    public int thunderRes;
    public int windRes;
    public int earthRes;
    public int lightRes;
    public int darkRes;
    public int poisonRes;
    public int paralysisRes;
    public int blindRes;
    public int sleepRes;
    public int panicRes;
    public int silentRes;
    public int deathRes;

    /// <summary>
    /// Logs every field, in declaration order, as one Unity log line.
    /// </summary>
    public void DebugPrint() {
        UnityEngine.Debug.Log("OmakeDungeonBonusCaptureData " +
            "id=" + id + ", " +
            "remainderTurn=" + remainderTurn + ", " +
            "restNum=" + restNum + ", " +
            "firstHeal=" + firstHeal + ", " +
            "enemyMaxHp=" + enemyMaxHp + ", " +
            "returnExp=" + returnExp + ", " +
            "hp=" + hp + ", " +
            "str=" + str + ", " +
            "vit=" + vit + ", " +
            "intl=" + intl + ", " +
            "agi=" + agi + ", " +
            "dex=" + dex + ", " +
            "luk=" + luk + ", " +
            "fireRes=" + fireRes + ", " +
            "waterRes=" + waterRes + ", " +
            "thunderRes=" + thunderRes + ", " +
            "windRes=" + windRes + ", " +
            "earthRes=" + earthRes + ", " +
            "lightRes=" + lightRes + ", " +
            "darkRes=" + darkRes + ", " +
            "poisonRes=" + poisonRes + ", " +
            "paralysisRes=" + paralysisRes + ", " +
            "blindRes=" + blindRes + ", " +
            "sleepRes=" + sleepRes + ", " +
            "panicRes=" + panicRes + ", " +
            "silentRes=" + silentRes + ", " +
            "deathRes=" + deathRes
        );
    }
}

/// <summary>
/// Inherits mDb, SelectAll, SelectFromPrimaryKey and GetIntValue from AbstractDbTable; every method
/// below relies on them.
/// </summary>
public class OmakeDungeonBonusCaptureTable : AbstractDbTable<OmakeDungeonBonusCaptureData> {

    /// <summary>
    /// Can be bound to any SqliteDatabase, which is how MargeData builds a second instance over the
    /// old file.
    /// </summary>
    public OmakeDungeonBonusCaptureTable(ref SqliteDatabase db) : base(ref db) {}

    /// <summary>
    /// Used in every statement this class builds, so it must equal the real table name.
    /// </summary>
    protected override string TableName {
        get {
            return "OmakeDungeonBonusCapture";
        }
    }
    
    /// <summary>
    /// These names are used in UPDATE's SET and WHERE clauses and in PutData. INSERT relies on
    /// column position instead, so renaming or reordering a column needs a change in both places.
    /// </summary>
    private static readonly string COL_ID = "id";
    private static readonly string COL_REMAINDERTURN = "remainderTurn";
    private static readonly string COL_RESTNUM = "restNum";
    private static readonly string COL_FIRSTHEAL = "firstHeal";
    private static readonly string COL_ENEMYMAXHP = "enemyMaxHp";
    private static readonly string COL_RETURNEXP = "returnExp";
    private static readonly string COL_HP = "hp";
    private static readonly string COL_STR = "str";
    private static readonly string COL_VIT = "vit";
    private static readonly string COL_INTL = "intl";
    private static readonly string COL_AGI = "agi";
    private static readonly string COL_DEX = "dex";
    private static readonly string COL_LUK = "luk";
    private static readonly string COL_FIRERES = "fireRes";
    private static readonly string COL_WATERRES = "waterRes";
    private static readonly string COL_THUNDERRES = "thunderRes";
    private static readonly string COL_WINDRES = "windRes";
    private static readonly string COL_EARTHRES = "earthRes";
    private static readonly string COL_LIGHTRES = "lightRes";
    private static readonly string COL_DARKRES = "darkRes";
    private static readonly string COL_POISONRES = "poisonRes";
    private static readonly string COL_PARALYSISRES = "paralysisRes";
    private static readonly string COL_BLINDRES = "blindRes";
    private static readonly string COL_SLEEPRES = "sleepRes";
    private static readonly string COL_PANICRES = "panicRes";
    private static readonly string COL_SILENTRES = "silentRes";
    private static readonly string COL_DEATHRES = "deathRes";

    //マージ
    public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb) {
        //古いDBのデータを上書き
        OmakeDungeonBonusCaptureTable table = new OmakeDungeonBonusCaptureTable(ref oldDb);
        // A second wrapper over oldDb reads every old row, and each one is written to the current
        // database: rows whose id already exists are updated and the rest are inserted. Rows found
        // only in the new file are kept, because nothing is deleted. The version numbers passed in
        // are not consulted.
        foreach (OmakeDungeonBonusCaptureData data in table.SelectAll()) {
            Update(data);
        }
    }

    //Write
    public override void Update(OmakeDungeonBonusCaptureData data) {
        // Invalid ids are dropped silently, so the caller gets no sign that the write was skipped.
        if (data.id <= DbDefine.DB_INVALID_PRIMARY_ID) {
            return;
        }
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // Looks up the id first, which costs one query before each write; a null result means
        // there is no row, and INSERT is chosen.
        OmakeDungeonBonusCaptureData before = SelectFromPrimaryKey(data.id);
        if (before == null) {
            // For id 5 with no existing row this builds INSERT INTO OmakeDungeonBonusCapture
            // VALUES(5,...); with 27 comma-separated integers in field order. Integers are
            // appended as plain text, with no quoting.
            sb.Append("INSERT INTO ");
            sb.Append(TableName);
            sb.Append(" VALUES(");
            sb.Append(data.id);
            sb.Append(",");
            sb.Append(data.remainderTurn);
            sb.Append(",");
            sb.Append(data.restNum);
            sb.Append(",");
            sb.Append(data.firstHeal);
            sb.Append(",");
            sb.Append(data.enemyMaxHp);
            sb.Append(",");
            sb.Append(data.returnExp);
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
            sb.Append(",");
            sb.Append(data.fireRes);
            sb.Append(",");
            sb.Append(data.waterRes);
            sb.Append(",");
            sb.Append(data.thunderRes);
            sb.Append(",");
            sb.Append(data.windRes);
            sb.Append(",");
            sb.Append(data.earthRes);
            sb.Append(",");
            sb.Append(data.lightRes);
            sb.Append(",");
            sb.Append(data.darkRes);
            sb.Append(",");
            sb.Append(data.poisonRes);
            sb.Append(",");
            sb.Append(data.paralysisRes);
            sb.Append(",");
            sb.Append(data.blindRes);
            sb.Append(",");
            sb.Append(data.sleepRes);
            sb.Append(",");
            sb.Append(data.panicRes);
            sb.Append(",");
            sb.Append(data.silentRes);
            sb.Append(",");
            sb.Append(data.deathRes);
            sb.Append(");");
        } else {
            // Sets all 26 non-key columns by name and matches on id, so a record with id 5 becomes
            // UPDATE OmakeDungeonBonusCapture SET remainderTurn=...,deathRes=... WHERE id=5;. The
            // id itself is never changed.
            sb.Append("UPDATE ");
            sb.Append(TableName);
            sb.Append(" SET ");
            sb.Append(COL_REMAINDERTURN);
            sb.Append("=");
            sb.Append(data.remainderTurn);
            sb.Append(",");
            sb.Append(COL_RESTNUM);
            sb.Append("=");
            sb.Append(data.restNum);
            sb.Append(",");
            sb.Append(COL_FIRSTHEAL);
            sb.Append("=");
            sb.Append(data.firstHeal);
            sb.Append(",");
            sb.Append(COL_ENEMYMAXHP);
            sb.Append("=");
            sb.Append(data.enemyMaxHp);
            sb.Append(",");
            sb.Append(COL_RETURNEXP);
            sb.Append("=");
            sb.Append(data.returnExp);
            sb.Append(",");
            sb.Append(COL_HP);
            sb.Append("=");
            sb.Append(data.hp);
            sb.Append(",");
            sb.Append(COL_STR);
            sb.Append("=");
            sb.Append(data.str);
            sb.Append(",");
            sb.Append(COL_VIT);
            sb.Append("=");
            sb.Append(data.vit);
            sb.Append(",");
            sb.Append(COL_INTL);
            sb.Append("=");
            sb.Append(data.intl);
            sb.Append(",");
            sb.Append(COL_AGI);
            sb.Append("=");
            sb.Append(data.agi);
            sb.Append(",");
            sb.Append(COL_DEX);
            sb.Append("=");
            sb.Append(data.dex);
            sb.Append(",");
            sb.Append(COL_LUK);
            sb.Append("=");
            sb.Append(data.luk);
            sb.Append(",");
            sb.Append(COL_FIRERES);
            sb.Append("=");
            sb.Append(data.fireRes);
            sb.Append(",");
            sb.Append(COL_WATERRES);
            sb.Append("=");
            sb.Append(data.waterRes);
            sb.Append(",");
            sb.Append(COL_THUNDERRES);
            sb.Append("=");
            sb.Append(data.thunderRes);
            sb.Append(",");
            sb.Append(COL_WINDRES);
            sb.Append("=");
            sb.Append(data.windRes);
            sb.Append(",");
            sb.Append(COL_EARTHRES);
            sb.Append("=");
            sb.Append(data.earthRes);
            sb.Append(",");
            sb.Append(COL_LIGHTRES);
            sb.Append("=");
            sb.Append(data.lightRes);
            sb.Append(",");
            sb.Append(COL_DARKRES);
            sb.Append("=");
            sb.Append(data.darkRes);
            sb.Append(",");
            sb.Append(COL_POISONRES);
            sb.Append("=");
            sb.Append(data.poisonRes);
            sb.Append(",");
            sb.Append(COL_PARALYSISRES);
            sb.Append("=");
            sb.Append(data.paralysisRes);
            sb.Append(",");
            sb.Append(COL_BLINDRES);
            sb.Append("=");
            sb.Append(data.blindRes);
            sb.Append(",");
            sb.Append(COL_SLEEPRES);
            sb.Append("=");
            sb.Append(data.sleepRes);
            sb.Append(",");
            sb.Append(COL_PANICRES);
            sb.Append("=");
            sb.Append(data.panicRes);
            sb.Append(",");
            sb.Append(COL_SILENTRES);
            sb.Append("=");
            sb.Append(data.silentRes);
            sb.Append(",");
            sb.Append(COL_DEATHRES);
            sb.Append("=");
            sb.Append(data.deathRes);
            // Without this WHERE clause every row of the table would receive the same values.
            sb.Append(" WHERE ");
            sb.Append(COL_ID);
            sb.Append("=");
            sb.Append(data.id);
            sb.Append(";");
        }
        // Executes whichever of the two statements was built above.
        mDb.ExecuteNonQuery(sb.ToString());
    }

    //Read
    protected override OmakeDungeonBonusCaptureData PutData(DataRow row) {
        // Rebuilds a record from one row by column name; unlike the INSERT above, it does not
        // depend on column order.
        var d = new OmakeDungeonBonusCaptureData();
        d.id = GetIntValue(row, COL_ID);
        d.remainderTurn = GetIntValue(row, COL_REMAINDERTURN);
        d.restNum = GetIntValue(row, COL_RESTNUM);
        d.firstHeal = GetIntValue(row, COL_FIRSTHEAL);
        d.enemyMaxHp = GetIntValue(row, COL_ENEMYMAXHP);
        d.returnExp = GetIntValue(row, COL_RETURNEXP);
        d.hp = GetIntValue(row, COL_HP);
        d.str = GetIntValue(row, COL_STR);
        d.vit = GetIntValue(row, COL_VIT);
        d.intl = GetIntValue(row, COL_INTL);
        d.agi = GetIntValue(row, COL_AGI);
        d.dex = GetIntValue(row, COL_DEX);
        d.luk = GetIntValue(row, COL_LUK);
        d.fireRes = GetIntValue(row, COL_FIRERES);
        d.waterRes = GetIntValue(row, COL_WATERRES);
        d.thunderRes = GetIntValue(row, COL_THUNDERRES);
        d.windRes = GetIntValue(row, COL_WINDRES);
        d.earthRes = GetIntValue(row, COL_EARTHRES);
        d.lightRes = GetIntValue(row, COL_LIGHTRES);
        d.darkRes = GetIntValue(row, COL_DARKRES);
        d.poisonRes = GetIntValue(row, COL_POISONRES);
        d.paralysisRes = GetIntValue(row, COL_PARALYSISRES);
        d.blindRes = GetIntValue(row, COL_BLINDRES);
        d.sleepRes = GetIntValue(row, COL_SLEEPRES);
        d.panicRes = GetIntValue(row, COL_PANICRES);
        d.silentRes = GetIntValue(row, COL_SILENTRES);
        d.deathRes = GetIntValue(row, COL_DEATHRES);
        return d;
    }
}

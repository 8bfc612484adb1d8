/*
 * Opens the game's SQLite data file and, when that file has changed, lets each table wrapper merge
 * rows from the previous copy into it. Init reads an integer version from a streaming-assets text
 * file. OnReadAsciiData compares that version with UserData.DatabaseVersion and compares file
 * write times, backs up the local file, opens the database and builds one wrapper per table. If an
 * update, or an earlier update that did not finish, is found, a coroutine merges one table per
 * frame from the backup; otherwise setup ends at once. Both paths end in onDatabaseInit, which
 * stores the version, clears the in-progress flag and calls the listener once.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Serves as the single access point to every table wrapper. It implements the streaming-assets
/// listener so that the version-file read reports back to it.
/// </summary>
public class MyDatabase : MyLib.StreamingAssetsDataManagerListener {

    /// <summary>
    /// Created on first access to Instance and kept from then on; Init and every caller of the
    /// getters go through this one object.
    /// </summary>
    private static MyDatabase sInstance;

    /// <summary>
    /// Opened in OnReadAsciiData and passed by ref to every table wrapper; it is null until then.
    /// </summary>
    private SqliteDatabase mDb;
    /// <summary>
    /// Set by Init and cleared after the completion callback, so merge progress and completion go
    /// to the listener from the latest Init.
    /// </summary>
    private MyDatabaseListener mListener;
    /// <summary>
    /// Hosts the file-read and merge coroutines, because this class is not a MonoBehaviour itself.
    /// </summary>
    private MonoBehaviour mMono;

	/// <summary>
	/// Each wrapper is built in createDbTables, and the same set is listed again in margeData's
	/// array. A new table therefore needs a field, a line in both methods and a getter.
	/// </summary>
	private AddStateMasterTable mAddStateMasterTable;
	private BattleDamageMasterTable mBattleDamageMasterTable;
	private BattleEffectMasterTable mBattleEffectMasterTable;
	private BattleStatusCaptureTable mBattleStatusCaptureTable;
	private BgmMasterTable mBgmMasterTable;
	private DungeonCaptureTable mDungeonCaptureTable;
	private DungeonMasterTable mDungeonMasterTable;
	private DungeonSpecialMasterTable mDungeonSpecialMasterTable;
	private ElementsMasterTable mElementsMasterTable;
	private EnchantMasterTable mEnchantMasterTable;
	private EnemyCaptureTable mEnemyCaptureTable;
	private EnemyMasterTable mEnemyMasterTable;
	private EnemyTempleteMasterTable mEnemyTempleteMasterTable;
	private GrowupJobMasterTable mGrowupJobMasterTable;
	private GrowupRaceMasterTable mGrowupRaceMasterTable;
	private HelpMasterTable mHelpMasterTable;
	private ItemCaptureTable mItemCaptureTable;
	private ItemMasterTable mItemMasterTable;
	private ItemShopCaptureTable mItemShopCaptureTable;
	private ItemSpecMasterTable mItemSpecMasterTable;
	private JobMasterTable mJobMasterTable;
	private MedalShopMasterTable mMedalShopMasterTable;
	private NormalShopMasterTable mNormalShopMasterTable;
	private OmakeDungeonBonusCaptureTable mOmakeDungeonBonusCaptureTable;
	private PartyCaptureTable mPartyCaptureTable;
	private PartySpecialCaptureTable mPartySpecialCaptureTable;
	private PurchaseMasterTable mPurchaseMasterTable;
	private RaceMasterTable mRaceMasterTable;
	private RareShopMasterTable mRareShopMasterTable;
	private SkillLearnableJobCaptureTable mSkillLearnableJobCaptureTable;
	private SkillLearnableJobMasterTable mSkillLearnableJobMasterTable;
	private SkillLearnableRaceCaptureTable mSkillLearnableRaceCaptureTable;
	private SkillLearnableRaceMasterTable mSkillLearnableRaceMasterTable;
	private SkillMasterTable mSkillMasterTable;
	private SkillSpecMasterTable mSkillSpecMasterTable;
	private SpecialSkillMasterTable mSpecialSkillMasterTable;
	private TextMasterTable mTextMasterTable;

    /// <summary>
    /// Used for both arguments of the SqliteDatabase constructor, as the file name under
    /// persistentDataPath and as the name looked up under streaming assets.
    /// </summary>
    private static readonly string DB_NAME = "gamedata.db";
    /// <summary>
    /// Holds a copy of the local file taken before an update; it is opened as the merge source.
    /// </summary>
    private static readonly string BACKUP_DB_NAME = "backup.db";
    /// <summary>
    /// The whole text of this file goes through int.Parse in OnReadAsciiData, so it must contain
    /// one integer, with optional surrounding whitespace; any other text throws FormatException.
    /// </summary>
    private static readonly string DB_VERSION_FILE_NAME = "gamedata_ver.txt";
    
    public static MyDatabase Instance {
        get {
            if (sInstance == null) {
                sInstance = new MyDatabase();
            }
            return sInstance;
        }
    }
    
    private MyDatabase() {}
    
    /// <summary>
    /// Must be called before any table is used. It binds the listener and the coroutine host, then
    /// starts the asynchronous read of the version file with this instance as the listener, so
    /// setup continues in OnReadAsciiData once the text arrives. Calling it again replaces the
    /// listener and runs the whole check again.
    /// </summary>
    public static void Init(MonoBehaviour mono, MyDatabaseListener listener) {
        MyDatabase inst = Instance;
        inst.mListener = listener;
        inst.mMono = mono;
        inst.mMono.StartCoroutine(MyLib.StreamingAssetsDataManager.ReadAsciiData(DB_VERSION_FILE_NAME, inst));
    }
    
    /// <summary>
    /// The writable copy lives under Application.persistentDataPath; checkDbUpdate compares its
    /// write time with that of the same-named file under streaming assets.
    /// </summary>
    public static string GetDbFilePath() {
        return Path.Combine(Application.persistentDataPath, DB_NAME);
    }
    
    public static string GetBackupDbFilePath() {
        return Path.Combine(Application.persistentDataPath, BACKUP_DB_NAME);
    }

    public void OnReadBinaryData(byte[] data) { }

    /// <summary>
    /// Drives setup from the version text. Example: the stored version is 3, the file says 4 and a
    /// local file exists. Both flags become true, the local file is copied to backup.db and
    /// IsUpdatingDatabase is saved as true. The tables are then built, margeData runs, and version
    /// 4 is saved when it finishes.
    /// </summary>
    public void OnReadAsciiData(string data) {
        MyLib.Log.I("MyDatabase start");

        bool isDbUpdate = false;
        bool isDbVersionUpdate = false;
        
        //DB確認
        int newDbVersion = int.Parse(data);
        int oldDbVersion = UserData.DatabaseVersion;
        string dbPath = GetDbFilePath();
        checkDbUpdate(dbPath, oldDbVersion, newDbVersion, ref isDbUpdate, ref isDbVersionUpdate);
        // checkDbUpdate sets isDbUpdate only when the local file exists, so the File.Copy below
        // always has a source.
        if (isDbUpdate) {
            //アップデート開始
            if (!UserData.IsUpdatingDatabase) {
                //バックアップデータ作成
                MyLib.Log.I("MyDatabase create backup data");
                // The backup is taken only when no update is already in progress, so a backup from
                // an interrupted earlier run is kept and not overwritten by the current file; any
                // other leftover backup.db is overwritten.
                string backupPath = GetBackupDbFilePath();
                File.Copy(dbPath, backupPath, true);
                //セーブ
                UserData.IsUpdatingDatabase = true;
                // The flag is saved before any merging, so a stop partway through the merge is
                // seen on the next start, and the merge runs again from the backup even if no new
                // update is detected.
                UserData.Save();
            }
        } else if (UserData.IsUpdatingDatabase) {
            //続きからデータ移行開始
            isDbUpdate = true;
        }

        //DBセットアップ
        mDb = new SqliteDatabase(DB_NAME, DB_NAME, isDbUpdate || isDbVersionUpdate);
        // The wrappers are built only after mDb is assigned, because each one receives it. The
        // third constructor argument above is true whenever a merge runs or the file is new or at
        // a new version.
        createDbTables();
        if(isDbUpdate) {
            //データ移行開始
            MyLib.Log.I("MyDatabase marge backup data");
            // The backup is opened as a second database and passed by ref to each table's
            // MargeData. The merge runs in a coroutine so that the listener can show progress
            // between tables.
            SqliteDatabase oldDb = new SqliteDatabase(BACKUP_DB_NAME, BACKUP_DB_NAME, false);
            mMono.StartCoroutine(margeData(isDbVersionUpdate, oldDbVersion, newDbVersion, oldDb));
        } else {
            //初期化終了
            onDatabaseInit(isDbVersionUpdate, oldDbVersion, newDbVersion);
        }
    }
    
    /// <summary>
    /// Static, with no effect beyond logging and the two flags. It only ever sets the ref flags to
    /// true, so callers must pass them in as false. With no local file, only isDbVersionUpdate is
    /// set: nothing is merged and the version is recorded. If the version differs, both flags are
    /// set. If the version matches but the streaming-assets copy was written later, only isDbUpdate
    /// is set, so rows are merged but the stored version is left as it is.
    /// </summary>
    private static void checkDbUpdate(string dbPath, int oldDbVersion, int newDbVersion, ref bool isDbUpdate, ref bool isDbVersionUpdate) {
        MyLib.Log.I("MyDatabase#checkDbUpdate start");

        //ローカルにDBがあるとき
        if (File.Exists(dbPath)) {
            MyLib.Log.I("MyDatabase#checkDbUpdate file exists");

            //バージョンアップしてたら
            if (oldDbVersion != newDbVersion) {
                MyLib.Log.I("MyDatabase#checkDbUpdate update db version");
                isDbUpdate = true;
                isDbVersionUpdate = true;
            }
            
            //StreamingAssetsのDBが新しければ
            string streamingAssetsPath = MyLib.StreamingAssetsDataManager.GetStreamingAssetsFilePath(DB_NAME);
            // UTC write times are compared so that the local time zone does not affect which file
            // counts as newer.
            DateTime lastModifiedDbDateTime = File.GetLastWriteTimeUtc(dbPath);
            DateTime lastModifiedStreamingAssetsDbDateTime = File.GetLastWriteTimeUtc(streamingAssetsPath);
            if (lastModifiedDbDateTime < lastModifiedStreamingAssetsDbDateTime) {
                MyLib.Log.I("MyDatabase#checkDbUpdate update db timestamp");
                isDbUpdate = true;
            }

        } else { //初回起動時
            MyLib.Log.I("MyDatabase#checkDbUpdate file not exists");
            isDbVersionUpdate = true;
        }

        MyLib.Log.I("MyDatabase#checkDbUpdate isDbUpdate=" + isDbUpdate + ", isDbVersionUpdate=" + isDbVersionUpdate);
        MyLib.Log.I("MyDatabase#checkDbUpdate end");
    }

    /// <summary>
    /// Final step of both the merge path and the no-merge path. The version is saved only when
    /// isDbVersionUpdate is set. The in-progress flag is cleared only here, after every table has
    /// been through MargeData, and that order is what lets an interrupted merge resume. The
    /// listener is called once and then released.
    /// </summary>
    private void onDatabaseInit(bool isDbVersionUpdate, int oldDbVersion, int newDbVersion) {
        //ユーザーデータに更新したバージョンを保存
        if(isDbVersionUpdate) {
            MyLib.Log.I("MyDatabase update db version " + oldDbVersion + " > " + newDbVersion);
            UserData.DatabaseVersion = newDbVersion;
            UserData.Save();
        }

        if(UserData.IsUpdatingDatabase) {
            UserData.IsUpdatingDatabase = false;
            UserData.Save();
        }

        MyLib.Log.I("MyDatabase end");
        mListener.OnDatabaseInit(oldDbVersion, newDbVersion);
        mListener = null;
    } 
    
    /// <summary>
    /// Must run before margeData and before any getter is used, because both read these fields.
    /// Each wrapper shares the one mDb passed by ref.
    /// </summary>
    private void createDbTables() {
		mAddStateMasterTable = new AddStateMasterTable(ref mDb);
		mBattleDamageMasterTable = new BattleDamageMasterTable(ref mDb);
		mBattleEffectMasterTable = new BattleEffectMasterTable(ref mDb);
		mBattleStatusCaptureTable = new BattleStatusCaptureTable(ref mDb);
		mBgmMasterTable = new BgmMasterTable(ref mDb);
		mDungeonCaptureTable = new DungeonCaptureTable(ref mDb);
		mDungeonMasterTable = new DungeonMasterTable(ref mDb);
		mDungeonSpecialMasterTable = new DungeonSpecialMasterTable(ref mDb);
		mElementsMasterTable = new ElementsMasterTable(ref mDb);
		mEnchantMasterTable = new EnchantMasterTable(ref mDb);
		mEnemyCaptureTable = new EnemyCaptureTable(ref mDb);
		mEnemyMasterTable = new EnemyMasterTable(ref mDb);
		mEnemyTempleteMasterTable = new EnemyTempleteMasterTable(ref mDb);
		mGrowupJobMasterTable = new GrowupJobMasterTable(ref mDb);
		mGrowupRaceMasterTable = new GrowupRaceMasterTable(ref mDb);
		mHelpMasterTable = new HelpMasterTable(ref mDb);
		mItemCaptureTable = new ItemCaptureTable(ref mDb);
		mItemMasterTable = new ItemMasterTable(ref mDb);
		mItemShopCaptureTable = new ItemShopCaptureTable(ref mDb);
		mItemSpecMasterTable = new ItemSpecMasterTable(ref mDb);
		mJobMasterTable = new JobMasterTable(ref mDb);
		mMedalShopMasterTable = new MedalShopMasterTable(ref mDb);
		mNormalShopMasterTable = new NormalShopMasterTable(ref mDb);
		mOmakeDungeonBonusCaptureTable = new OmakeDungeonBonusCaptureTable(ref mDb);
		mPartyCaptureTable = new PartyCaptureTable(ref mDb);
		mPartySpecialCaptureTable = new PartySpecialCaptureTable(ref mDb);
		mPurchaseMasterTable = new PurchaseMasterTable(ref mDb);
		mRaceMasterTable = new RaceMasterTable(ref mDb);
		mRareShopMasterTable = new RareShopMasterTable(ref mDb);
		mSkillLearnableJobCaptureTable = new SkillLearnableJobCaptureTable(ref mDb);
		mSkillLearnableJobMasterTable = new SkillLearnableJobMasterTable(ref mDb);
		mSkillLearnableRaceCaptureTable = new SkillLearnableRaceCaptureTable(ref mDb);
		mSkillLearnableRaceMasterTable = new SkillLearnableRaceMasterTable(ref mDb);
		mSkillMasterTable = new SkillMasterTable(ref mDb);
		mSkillSpecMasterTable = new SkillSpecMasterTable(ref mDb);
		mSpecialSkillMasterTable = new SpecialSkillMasterTable(ref mDb);
		mTextMasterTable = new TextMasterTable(ref mDb);
    }

    /// <summary>
    /// Spans several frames. It reports the table count (37 in this array) to the listener, waits
    /// one frame at a time until IsMargeStartable is true, then merges one table per frame. The
    /// yield sits outside the try because C# does not allow yield return inside a try block that
    /// has a catch. A table that throws is logged by type name and skipped, and its progress is
    /// still reported. Example: after i = 0 progress is 1 of 37, after the last table it is 37 of
    /// 37, and then onDatabaseInit runs.
    /// </summary>
    private System.Collections.IEnumerator margeData(bool isDbVersionUpdate, int oldDbVersion, int newDbVersion, SqliteDatabase oldDb) {
        
        //全テーブルデータ移行
		MargeAble[] tables = new MargeAble[] {
			mAddStateMasterTable,
			mBattleDamageMasterTable,
			mBattleEffectMasterTable,
			mBattleStatusCaptureTable,
			mBgmMasterTable,
			mDungeonCaptureTable,
			mDungeonMasterTable,
			mDungeonSpecialMasterTable,
			mElementsMasterTable,
			mEnchantMasterTable,
			mEnemyCaptureTable,
			mEnemyMasterTable,
			mEnemyTempleteMasterTable,
			mGrowupJobMasterTable,
			mGrowupRaceMasterTable,
			mHelpMasterTable,
			mItemCaptureTable,
			mItemMasterTable,
			mItemShopCaptureTable,
			mItemSpecMasterTable,
			mJobMasterTable,
			mMedalShopMasterTable,
			mNormalShopMasterTable,
			mOmakeDungeonBonusCaptureTable,
			mPartyCaptureTable,
			mPartySpecialCaptureTable,
			mPurchaseMasterTable,
			mRaceMasterTable,
			mRareShopMasterTable,
			mSkillLearnableJobCaptureTable,
			mSkillLearnableJobMasterTable,
			mSkillLearnableRaceCaptureTable,
			mSkillLearnableRaceMasterTable,
			mSkillMasterTable,
			mSkillSpecMasterTable,
			mSpecialSkillMasterTable,
			mTextMasterTable,
		};
		int max = tables.Length;
		mListener.OnDatabaseMargeStart(max);
        while(!mListener.IsMargeStartable()) {
            yield return null;
        }

        for(int i=0; i<max; i++) {
			try {
				tables[i].MargeData(oldDbVersion, newDbVersion, ref oldDb);
			} catch {
				MyLib.Log.E("error : " + tables[i].GetType().FullName);
			}
            mListener.OnDatabaseMargeProgress(i+1, max);
            yield return null;
        }
        
		//初期化終了
        onDatabaseInit(isDbVersionUpdate, oldDbVersion, newDbVersion);
    }


	/// <summary>
	/// Each getter returns the wrapper built by createDbTables; before OnReadAsciiData has run,
	/// every getter returns null.
	/// </summary>
	public AddStateMasterTable GetAddStateMasterTable() {
		return mAddStateMasterTable;
	}

	public BattleDamageMasterTable GetBattleDamageMasterTable() {
		return mBattleDamageMasterTable;
	}

	public BattleEffectMasterTable GetBattleEffectMasterTable() {
		return mBattleEffectMasterTable;
	}

	public BattleStatusCaptureTable GetBattleStatusCaptureTable() {
		return mBattleStatusCaptureTable;
	}

	public BgmMasterTable GetBgmMasterTable() {
		return mBgmMasterTable;
	}

	public DungeonCaptureTable GetDungeonCaptureTable() {
		return mDungeonCaptureTable;
	}

	public DungeonMasterTable GetDungeonMasterTable() {
		return mDungeonMasterTable;
	}

	public DungeonSpecialMasterTable GetDungeonSpecialMasterTable() {
		return mDungeonSpecialMasterTable;
	}

	public ElementsMasterTable GetElementsMasterTable() {
		return mElementsMasterTable;
	}

	public EnchantMasterTable GetEnchantMasterTable() {
		return mEnchantMasterTable;
	}

	public EnemyCaptureTable GetEnemyCaptureTable() {
		return mEnemyCaptureTable;
	}

	public EnemyMasterTable GetEnemyMasterTable() {
		return mEnemyMasterTable;
	}

	public EnemyTempleteMasterTable GetEnemyTempleteMasterTable() {
		return mEnemyTempleteMasterTable;
	}

	public GrowupJobMasterTable GetGrowupJobMasterTable() {
		return mGrowupJobMasterTable;
	}

	public GrowupRaceMasterTable GetGrowupRaceMasterTable() {
		return mGrowupRaceMasterTable;
	}

	public HelpMasterTable GetHelpMasterTable() {
		return mHelpMasterTable;
	}

	public ItemCaptureTable GetItemCaptureTable() {
		return mItemCaptureTable;
	}

	public ItemMasterTable GetItemMasterTable() {
		return mItemMasterTable;
	}

	public ItemShopCaptureTable GetItemShopCaptureTable() {
		return mItemShopCaptureTable;
	}

	public ItemSpecMasterTable GetItemSpecMasterTable() {
		return mItemSpecMasterTable;
	}

	public JobMasterTable GetJobMasterTable() {
		return mJobMasterTable;
	}

	public MedalShopMasterTable GetMedalShopMasterTable() {
		return mMedalShopMasterTable;
	}

	public NormalShopMasterTable GetNormalShopMasterTable() {
		return mNormalShopMasterTable;
	}

	public OmakeDungeonBonusCaptureTable GetOmakeDungeonBonusCaptureTable() {
		return mOmakeDungeonBonusCaptureTable;
	}

	public PartyCaptureTable GetPartyCaptureTable() {
		return mPartyCaptureTable;
	}

	public PartySpecialCaptureTable GetPartySpecialCaptureTable() {
		return mPartySpecialCaptureTable;
	}

	public PurchaseMasterTable GetPurchaseMasterTable() {
		return mPurchaseMasterTable;
	}

	public RaceMasterTable GetRaceMasterTable() {
		return mRaceMasterTable;
	}

	public RareShopMasterTable GetRareShopMasterTable() {
		return mRareShopMasterTable;
	}

	public SkillLearnableJobCaptureTable GetSkillLearnableJobCaptureTable() {
		return mSkillLearnableJobCaptureTable;
	}

	public SkillLearnableJobMasterTable GetSkillLearnableJobMasterTable() {
		return mSkillLearnableJobMasterTable;
	}

	public SkillLearnableRaceCaptureTable GetSkillLearnableRaceCaptureTable() {
		return mSkillLearnableRaceCaptureTable;
	}

	public SkillLearnableRaceMasterTable GetSkillLearnableRaceMasterTable() {
		return mSkillLearnableRaceMasterTable;
	}

	public SkillMasterTable GetSkillMasterTable() {
		return mSkillMasterTable;
	}

	public SkillSpecMasterTable GetSkillSpecMasterTable() {
		return mSkillSpecMasterTable;
	}

	public SpecialSkillMasterTable GetSpecialSkillMasterTable() {
		return mSpecialSkillMasterTable;
	}

	public TextMasterTable GetTextMasterTable() {
		return mTextMasterTable;
	}
}

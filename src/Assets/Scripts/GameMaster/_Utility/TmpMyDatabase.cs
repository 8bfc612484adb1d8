using System.IO;

using UnityEngine;

/// <summary>
/// マスターデータベースクエリ用.
/// </summary>
public class TmpMyDatabase
{
	/// <summary>
	/// This is a lazily created singleton for running master queries. It builds a SqliteDatabase
	/// from "gamedata.db" at a randomly named file under persistentDataPath/tmp/trash, and every
	/// table object below shares that one connection.
	/// </summary>
	private static TmpMyDatabase sInstance;

	/// <summary>
	/// This is the single connection handed by ref to every table object in CreateDbTables.
	/// </summary>
	private SqliteDatabase mDb;
	private MyDatabaseListener mListener;

	#region TABLE REFERENCE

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
	#endregion TABLE REFERENCE

	private TmpMyDatabase()
	{

	}

	/// <summary>
	/// The path is relative to Application.persistentDataPath. Finish deletes this whole directory,
	/// so anything else stored in it is lost too.
	/// </summary>
	private static string DB_PATH = "tmp/trash";

	public static TmpMyDatabase Instance
	{
		get
		{
			// The instance is created on first access. Its constructor builds no tables, so every
			// table getter returns null until Init has run.
			if(null == sInstance)
			{
				sInstance = new TmpMyDatabase();
			}

			return sInstance;
		}

	}

	/// <summary>
	/// Init may be called again. Each call deletes the directory, opens a new database file and
	/// rebuilds every table object. Table references fetched earlier keep pointing at the old
	/// objects and their caches.
	/// </summary>
	public static void Init(){ Instance._Init(); }
	private void _Init()
	{
		// The order matters: first the directory and any earlier database file in it are removed,
		// then the directory is recreated. Only then is the new file opened inside it and the
		// tables built on it. The file is named after a random number.
		string outputPath = System.IO.Path.Combine(Application.persistentDataPath, DB_PATH);

		// 他のインスタンスで同じのがあったら破棄させておく.
		_Finish();

		// 作成
		Directory.CreateDirectory(outputPath);

		// ロード
		mDb = new SqliteDatabase( "gamedata.db",
		                          Path.Combine( outputPath, MyLib.MyRandom.Get(100000000).ToString() ),
		                          true
		                        );

		// DBからマスタにロード
		CreateDbTables();
	}

	/// <summary>
	/// Only the files on disk are removed. mDb and the table objects are not cleared.
	/// </summary>
	public static void Finish(){ Instance._Finish(); }
	private void _Finish()
	{
		string outputPath = System.IO.Path.Combine(Application.persistentDataPath, DB_PATH);

		// The existence check comes first because Directory.Delete throws when the path is
		// missing, as happens on the first Init. The recursive flag removes all files inside.
		if(Directory.Exists(outputPath))
		{
			// 中身含めて消す
			Directory.Delete(outputPath, true);
		}
	}
	
	/// <summary>
	/// DBからマスタデータベースロード.
	/// </summary>
	private void CreateDbTables()
	{
		// クエリ用のマスターを一つもたせる
		mAddStateMasterTable = new AddStateMasterTable( ref mDb );
		// This runs only after mDb is opened in _Init, so every table is built on the new
		// connection.
		mBattleDamageMasterTable = new BattleDamageMasterTable( ref mDb );
		mBattleEffectMasterTable = new BattleEffectMasterTable( ref mDb );
		mBattleStatusCaptureTable = new BattleStatusCaptureTable( ref mDb );
		mBgmMasterTable = new BgmMasterTable( ref mDb );
		mDungeonCaptureTable = new DungeonCaptureTable( ref mDb );
		mDungeonMasterTable = new DungeonMasterTable( ref mDb );
		mDungeonSpecialMasterTable = new DungeonSpecialMasterTable( ref mDb );
		mElementsMasterTable = new ElementsMasterTable( ref mDb );
		mEnchantMasterTable = new EnchantMasterTable( ref mDb );
		mEnemyCaptureTable = new EnemyCaptureTable( ref mDb );
		mEnemyMasterTable = new EnemyMasterTable( ref mDb );
		mEnemyTempleteMasterTable = new EnemyTempleteMasterTable( ref mDb );
		mGrowupJobMasterTable = new GrowupJobMasterTable( ref mDb );
		mGrowupRaceMasterTable = new GrowupRaceMasterTable( ref mDb );
		mHelpMasterTable = new HelpMasterTable( ref mDb );
		mItemCaptureTable = new ItemCaptureTable( ref mDb );
		mItemMasterTable = new ItemMasterTable( ref mDb );
		mItemShopCaptureTable = new ItemShopCaptureTable( ref mDb );
		mItemSpecMasterTable = new ItemSpecMasterTable( ref mDb );
		mJobMasterTable = new JobMasterTable( ref mDb );
		mMedalShopMasterTable = new MedalShopMasterTable( ref mDb );
		mNormalShopMasterTable = new NormalShopMasterTable( ref mDb );
		mOmakeDungeonBonusCaptureTable = new OmakeDungeonBonusCaptureTable( ref mDb );
		mPartyCaptureTable = new PartyCaptureTable( ref mDb );
		mPartySpecialCaptureTable = new PartySpecialCaptureTable( ref mDb );
		mPurchaseMasterTable = new PurchaseMasterTable( ref mDb );
		mRaceMasterTable = new RaceMasterTable( ref mDb );
		mRareShopMasterTable = new RareShopMasterTable( ref mDb );
		mSkillLearnableJobCaptureTable = new SkillLearnableJobCaptureTable( ref mDb );
		mSkillLearnableJobMasterTable = new SkillLearnableJobMasterTable( ref mDb );
		mSkillLearnableRaceCaptureTable = new SkillLearnableRaceCaptureTable( ref mDb );
		mSkillLearnableRaceMasterTable = new SkillLearnableRaceMasterTable( ref mDb );
		// SkillMasterTable and SkillSpecMasterTable keep caches per object, so each Init starts
		// them empty.
		mSkillMasterTable = new SkillMasterTable( ref mDb );
		mSkillSpecMasterTable = new SkillSpecMasterTable( ref mDb );
		mSpecialSkillMasterTable = new SpecialSkillMasterTable( ref mDb );
		mTextMasterTable = new TextMasterTable( ref mDb );
	}


	/// <summary>
	/// Gets the add state master table.
	/// </summary>
	/// <returns>The add state master table.</returns>
	public AddStateMasterTable GetAddStateMasterTable()
	{
		// Like every getter below, this returns null until Init has run, and returns a different
		// object after each later Init.
		return mAddStateMasterTable;
	}

	/// <summary>
	/// Gets the battle damage master table.
	/// </summary>
	/// <returns>The battle damage master table.</returns>
	public BattleDamageMasterTable GetBattleDamageMasterTable()
	{
		return mBattleDamageMasterTable;
	}

	/// <summary>
	/// Gets the battle effect master table.
	/// </summary>
	/// <returns>The battle effect master table.</returns>
	public BattleEffectMasterTable GetBattleEffectMasterTable()
	{
		return mBattleEffectMasterTable;
	}

	/// <summary>
	/// Gets the battle status capture table.
	/// </summary>
	/// <returns>The battle status capture table.</returns>
	public BattleStatusCaptureTable GetBattleStatusCaptureTable()
	{
		return mBattleStatusCaptureTable;
	}

	/// <summary>
	/// Gets the bgm master table.
	/// </summary>
	/// <returns>The bgm master table.</returns>
	public BgmMasterTable GetBgmMasterTable()
	{
		return mBgmMasterTable;
	}

	/// <summary>
	/// Gets the dungeon capture table.
	/// </summary>
	/// <returns>The dungeon capture table.</returns>
	public DungeonCaptureTable GetDungeonCaptureTable()
	{
		return mDungeonCaptureTable;
	}

	/// <summary>
	/// Gets the dungeon master table.
	/// </summary>
	/// <returns>The dungeon master table.</returns>
	public DungeonMasterTable GetDungeonMasterTable()
	{
		return mDungeonMasterTable;
	}

	/// <summary>
	/// Gets the dungeon special master table.
	/// </summary>
	/// <returns>The dungeon special master table.</returns>
	public DungeonSpecialMasterTable GetDungeonSpecialMasterTable()
	{
		return mDungeonSpecialMasterTable;
	}

	/// <summary>
	/// Gets the elements master table.
	/// </summary>
	/// <returns>The elements master table.</returns>
	public ElementsMasterTable GetElementsMasterTable()
	{
		return mElementsMasterTable;
	}

	/// <summary>
	/// Gets the enchant master table.
	/// </summary>
	/// <returns>The enchant master table.</returns>
	public EnchantMasterTable GetEnchantMasterTable()
	{
		return mEnchantMasterTable;
	}

	/// <summary>
	/// Gets the enemy capture table.
	/// </summary>
	/// <returns>The enemy capture table.</returns>
	public EnemyCaptureTable GetEnemyCaptureTable()
	{
		return mEnemyCaptureTable;
	}

	/// <summary>
	/// Gets the enemy master table.
	/// </summary>
	/// <returns>The enemy master table.</returns>
	public EnemyMasterTable GetEnemyMasterTable()
	{
		return mEnemyMasterTable;
	}

	/// <summary>
	/// Gets the enemy templete master table.
	/// </summary>
	/// <returns>The enemy templete master table.</returns>
	public EnemyTempleteMasterTable GetEnemyTempleteMasterTable()
	{
		return mEnemyTempleteMasterTable;
	}

	/// <summary>
	/// Gets the growup job master table.
	/// </summary>
	/// <returns>The growup job master table.</returns>
	public GrowupJobMasterTable GetGrowupJobMasterTable()
	{
		return mGrowupJobMasterTable;
	}

	/// <summary>
	/// Gets the growup race master table.
	/// </summary>
	/// <returns>The growup race master table.</returns>
	public GrowupRaceMasterTable GetGrowupRaceMasterTable()
	{
		return mGrowupRaceMasterTable;
	}

	/// <summary>
	/// Gets the help master table.
	/// </summary>
	/// <returns>The help master table.</returns>
	public HelpMasterTable GetHelpMasterTable()
	{
		return mHelpMasterTable;
	}

	/// <summary>
	/// Gets the item capture table.
	/// </summary>
	/// <returns>The item capture table.</returns>
	public ItemCaptureTable GetItemCaptureTable()
	{
		return mItemCaptureTable;
	}

	/// <summary>
	/// Gets the item master table.
	/// </summary>
	/// <returns>The item master table.</returns>
	public ItemMasterTable GetItemMasterTable()
	{
		return mItemMasterTable;
	}

	/// <summary>
	/// Gets the item shop capture table.
	/// </summary>
	/// <returns>The item shop capture table.</returns>
	public ItemShopCaptureTable GetItemShopCaptureTable()
	{
		return mItemShopCaptureTable;
	}

	/// <summary>
	/// Gets the item spec master table.
	/// </summary>
	/// <returns>The item spec master table.</returns>
	public ItemSpecMasterTable GetItemSpecMasterTable()
	{
		return mItemSpecMasterTable;
	}

	/// <summary>
	/// Gets the job master table.
	/// </summary>
	/// <returns>The job master table.</returns>
	public JobMasterTable GetJobMasterTable()
	{
		return mJobMasterTable;
	}

	/// <summary>
	/// Gets the medal shop master table.
	/// </summary>
	/// <returns>The medal shop master table.</returns>
	public MedalShopMasterTable GetMedalShopMasterTable()
	{
		return mMedalShopMasterTable;
	}

	/// <summary>
	/// Gets the normal shop master table.
	/// </summary>
	/// <returns>The normal shop master table.</returns>
	public NormalShopMasterTable GetNormalShopMasterTable()
	{
		return mNormalShopMasterTable;
	}

	/// <summary>
	/// Gets the omake dungeon bonus capture table.
	/// </summary>
	/// <returns>The omake dungeon bonus capture table.</returns>
	public OmakeDungeonBonusCaptureTable GetOmakeDungeonBonusCaptureTable()
	{
		return mOmakeDungeonBonusCaptureTable;
	}

	/// <summary>
	/// Gets the party capture table.
	/// </summary>
	/// <returns>The party capture table.</returns>
	public PartyCaptureTable GetPartyCaptureTable()
	{
		return mPartyCaptureTable;
	}

	/// <summary>
	/// Gets the party special capture table.
	/// </summary>
	/// <returns>The party special capture table.</returns>
	public PartySpecialCaptureTable GetPartySpecialCaptureTable()
	{
		return mPartySpecialCaptureTable;
	}

	/// <summary>
	/// Gets the purchase master table.
	/// </summary>
	/// <returns>The purchase master table.</returns>
	public PurchaseMasterTable GetPurchaseMasterTable()
	{
		return mPurchaseMasterTable;
	}

	/// <summary>
	/// Gets the race master table.
	/// </summary>
	/// <returns>The race master table.</returns>
	public RaceMasterTable GetRaceMasterTable()
	{
		return mRaceMasterTable;
	}

	/// <summary>
	/// Gets the rare shop master table.
	/// </summary>
	/// <returns>The rare shop master table.</returns>
	public RareShopMasterTable GetRareShopMasterTable()
	{
		return mRareShopMasterTable;
	}

	/// <summary>
	/// Gets the skill learnable job capture table.
	/// </summary>
	/// <returns>The skill learnable job capture table.</returns>
	public SkillLearnableJobCaptureTable GetSkillLearnableJobCaptureTable()
	{
		return mSkillLearnableJobCaptureTable;
	}

	/// <summary>
	/// Gets the skill learnable job master table.
	/// </summary>
	/// <returns>The skill learnable job master table.</returns>
	public SkillLearnableJobMasterTable GetSkillLearnableJobMasterTable()
	{
		return mSkillLearnableJobMasterTable;
	}

	/// <summary>
	/// Gets the skill learnable race capture table.
	/// </summary>
	/// <returns>The skill learnable race capture table.</returns>
	public SkillLearnableRaceCaptureTable GetSkillLearnableRaceCaptureTable()
	{
		return mSkillLearnableRaceCaptureTable;
	}

	/// <summary>
	/// Gets the skill learnable race master table.
	/// </summary>
	/// <returns>The skill learnable race master table.</returns>
	public SkillLearnableRaceMasterTable GetSkillLearnableRaceMasterTable()
	{
		return mSkillLearnableRaceMasterTable;
	}

	/// <summary>
	/// Gets the skill master table.
	/// </summary>
	/// <returns>The skill master table.</returns>
	public SkillMasterTable GetSkillMasterTable()
	{
		return mSkillMasterTable;
	}

	/// <summary>
	/// Gets the skill spec master table.
	/// </summary>
	/// <returns>The skill spec master table.</returns>
	public SkillSpecMasterTable GetSkillSpecMasterTable()
	{
		return mSkillSpecMasterTable;
	}

	/// <summary>
	/// Gets the special skill master table.
	/// </summary>
	/// <returns>The special skill master table.</returns>
	public SpecialSkillMasterTable GetSpecialSkillMasterTable()
	{
		return mSpecialSkillMasterTable;
	}

	/// <summary>
	/// Gets the text master table.
	/// </summary>
	/// <returns>The text master table.</returns>
	public TextMasterTable GetTextMasterTable()
	{
		return mTextMasterTable;
	}
}

/*
 * Adds quest state to the battle scene. A TreasureBag holds the experience and items gathered
 * during the quest, and SetVisibleTable shows one of three panels at a time: party list, enemy
 * list or treasure board. Subclasses add rows through the Add*ItemData methods, and each row's
 * click calls OnClickPartyButton or OnClickEnemyButton with that row's position. The treasure
 * board text is built from the bag by UpdateTreasureBoradMessage and read back through
 * GetTreasureBoradMessage. The component lookups in Start must finish before any of these are
 * used.
 */
using MyLib;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

public abstract class AbstractQuestBattleController : AbstractBattleSceneController
{
    [SerializeField]
    private GameObject mPartyTableView;
    [SerializeField]
    private GameObject mEnemyTableView;
    [SerializeField]
    private GameObject mTreasureBorad;

    private CharacterListTableViewForBattleController mPartyTvc;
    private CharacterListTableViewForBattleController mEnemyTvc;
    private QuestTreasureBoardController mTreasureBoradController;

    /* クエスト中の享受品情報 */
    private TreasureBag mTreasureBag = new TreasureBag();

    protected abstract TweetCanvasController.Size GetShareIconSize();

    protected override void Start()
    {
        base.Start();

        // Each panel object must carry the named component, because every later method works
        // through these cached controllers.
        mPartyTvc = mPartyTableView.GetComponent<CharacterListTableViewForBattleController>();
        mEnemyTvc = mEnemyTableView.GetComponent<CharacterListTableViewForBattleController>();
        mTreasureBoradController = mTreasureBorad.GetComponent<QuestTreasureBoardController>();

        TweetCanvasController.SetVisibleTweetButton(GetShareIconSize());
        TweetCanvasController.SetEnableTweetButton(true);
    }

    //-------------------------------------
    // 宝箱管理

    protected void AddTreasureExp(int exp)
    {
        mTreasureBag.AddExp(exp);
    }

    protected void AddTreasureItme(int itemId, int level)
    {
        mTreasureBag.AddItem(itemId, level);
    }

    protected void HalfCutTreasureExp()
    {
        int currentExp = mTreasureBag.GetExp();

        // Clears and re-adds so the bag holds the halved value. Integer division rounds down, so 7
        // becomes 3 and 1 becomes 0.
        mTreasureBag.ClearExp();

        AddTreasureExp(currentExp / 2);
    }

    protected void ClearTreasureItme()
    {
        mTreasureBag.ClearItemList();
    }

    protected int GetTreasureExp()
    {
        return mTreasureBag.GetExp();
    }

    protected List<Treasure> GetTreasureItem()
    {
        return mTreasureBag.GetItemList();
    }

    /** 宝箱内の報酬表示を更新 */
    protected void UpdateTreasureBoradMessage()
    {
        // The message has an experience line, then the item label followed by either the none text
        // or one line per treasure.
        List<Treasure> list = mTreasureBag.GetItemList();

        StringBuilder sb = new StringBuilder();

        sb.Append(TextManager.Get(TextManager.KEY.LABEL_GET_EXP_VAL));
        sb.Append(mTreasureBag.GetExp());
        sb.Append(Define.ENTER);

        sb.Append(TextManager.Get(TextManager.KEY.LABEL_GET_ITEM));
        // A null or empty list writes the none label instead of item lines.
        if (list == null || list.Count < 1)
        {
            sb.Append(TextManager.Get(TextManager.KEY.LABEL_NONE));
        }
        else
        {
            MyDatabase db = MyDatabase.Instance;
            TextMasterTable textTable = db.GetTextMasterTable();
            ItemMasterTable itemTable = db.GetItemMasterTable();

            for (int i = 0; i < list.Count; i++)
            {
                Treasure item = list[i];

                // The display name is resolved in two steps: the item master row gives a name id,
                // and that id's text master row gives the key TextManager translates.
                string key = textTable.SelectFromPrimaryKey(itemTable.SelectFromPrimaryKey(item.itemId).nameId).define;

                sb.Append(Define.ENTER);
                sb.Append(Define.SPACE).Append(Define.HYPHEN).Append(Define.SPACE);
                sb.Append(TextManager.Get(key));
                //レベル部分
                if(item.itemId == Define.DB_SPECIAL_ITEM_ID_CAMP_SET
                    || item.itemId == Define.DB_SPECIAL_ITEM_ID_REFINE_STONE
                    || item.itemId == Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD
                    || item.itemId == Define.DB_SPECIAL_ITEM_ID_ELIZA)
                {
                    //とくせい品はなにもいれない
                }
                else
                {
                    // Items other than the four special ids get the level label and level after
                    // their name. Every item then ends with a space, the cross and its count, so a
                    // level-3 item held twice ends in the level label, 3, a space, the cross and
                    // 2.
                    sb.Append(Define.SPACE);
                    sb.Append(TextManager.Get(TextManager.KEY.LABEL_LEVEL));
                    sb.Append(item.level);
                }
                sb.Append(Define.SPACE);
                sb.Append(Define._2BYTE_CROSS);
                sb.Append(item.num);

            }
        }

        mTreasureBoradController.SetMessage(sb.ToString());
    }

    protected string GetTreasureBoradMessage()
    {
        // When the board's text is null or empty, the message is built first and then read back
        // from the board.
        string msg = mTreasureBoradController.GetMessage();

        if (string.IsNullOrEmpty(msg))
        {
            UpdateTreasureBoradMessage();
            msg = mTreasureBoradController.GetMessage();
        }

        return msg;
    }

    /// <summary>
    /// These values match the literal cases in SetVisibleTable.
    /// </summary>
    protected const int TABLE_PARTY = 0;
    protected const int TABLE_ENEMY = 1;
    protected const int TABLE_TREASURE = 2;

    /* テーブルビュー表示の切り替え */
    protected void SetVisibleTable(int kind)
    {
        // All three panels are hidden first, so any kind other than 0, 1 or 2 leaves none showing.
        mPartyTableView.SetActive(false);
        mEnemyTableView.SetActive(false);
        mTreasureBorad.SetActive(false);

        switch (kind)
        {
            case 0:
                mPartyTableView.SetActive(true);
                // The panel is activated before its update call because UpdatePartyContents and
                // UpdateEnemyContents skip inactive views.
                UpdatePartyContents();
                break;

            case 1:
                mEnemyTableView.SetActive(true);
                UpdateEnemyContents();
                break;

            case 2:
                mTreasureBorad.SetActive(true);
                break;

            default:
                break;
        }
    }

    protected void AddPartyItemData(int id, int orgPositionId, int nowPositionId, string name, int hp, int hpMax, int sexId, int level, int sp, int raceId, int jobId, List<int> addStateIconIdList)
    {
        CharacterListTableDataForBattle d = new CharacterListTableDataForBattle();
        d.mItemId = id;
        d.mOrgPositionId = orgPositionId;
        d.mNowPositionId = nowPositionId;
        d.mName = name;
        d.mHp = hp;
        d.mHpMax = hpMax;
        d.mSex = sexId;
        d.mLevel = level;
        d.mSp = sp;
        d.mRaceId = raceId;
        d.mJobId = jobId;
        d.mIsSelect = false;
        // The click event captures nowPositionId, so the callback reports the position the row had
        // when it was added.
        d.mClickEvent = () => OnClickPartyButton(nowPositionId);
        d.mAddStateIconIdList = addStateIconIdList;

        mPartyTvc.AddItemData(d);
    }

    protected void AddEnemyItemData(int id, int positionId, string name, int hp, int hpMax, int sexId, int level, int sp, int raceId, int jobId, int iconId, List<int> addStateIconIdList)
    {
        CharacterListTableDataForBattle d = new CharacterListTableDataForBattle();
        d.mItemId = id;
        d.mOrgPositionId = positionId;
        d.mNowPositionId = positionId;
        d.mName = name;
        d.mHp = hp;
        d.mHpMax = hpMax;
        d.mSex = sexId;
        d.mLevel = level;
        d.mSp = sp;
        d.mRaceId = raceId;
        d.mJobId = jobId;
        d.mIsSelect = false;
        // Unlike the ForPv variant below, these rows set mIsForceUpdate, kind 1 and an icon id.
        // The ForPv rows leave those fields at their defaults.
        d.mIsForceUpdate = true;
        d.mClickEvent = () => OnClickEnemyButton(positionId);
        d.mKind = 1;
        d.mIconId = iconId;
        d.mAddStateIconIdList = addStateIconIdList;

        mEnemyTvc.AddItemData(d);
    }

    protected void AddEnemyItemDataForPv(int id, int positionId, string name, int hp, int hpMax, int sexId, int level, int sp, int raceId, int jobId, List<int> addStateIconIdList)
    {
        CharacterListTableDataForBattle d = new CharacterListTableDataForBattle();
        d.mItemId = id;
        d.mOrgPositionId = positionId;
        d.mNowPositionId = positionId;
        d.mName = name;
        d.mHp = hp;
        d.mHpMax = hpMax;
        d.mSex = sexId;
        d.mLevel = level;
        d.mSp = sp;
        d.mRaceId = raceId;
        d.mJobId = jobId;
        d.mIsSelect = false;
        d.mClickEvent = () => OnClickEnemyButton(positionId);
        d.mAddStateIconIdList = addStateIconIdList;

        mEnemyTvc.AddItemData(d);
    }

    protected void ClearPartyItemData()
    {
        // Passes true to the table's clear call, as ClearEnemyItemData also does.
        mPartyTvc.ClearItemData(true);
    }

    protected void ClearEnemyItemData()
    {
        mEnemyTvc.ClearItemData(true);
    }

    //--------------------------------------------
    // デーブルビュー表示更新系

    protected void UpdatePartyContents()
    {
        // Updating is skipped while the view is hidden. SetVisibleTable refreshes it when it is
        // shown again.
        if (mPartyTableView.activeSelf)
        {
            mPartyTvc.UpdateContents();
        }
    }

    protected void UpdateEnemyContents()
    {
        if (mEnemyTableView.activeSelf)
        {
            mEnemyTvc.UpdateContents();
        }
    }

    //--------------------------------------------
    // テーブルビューへのアクセス

    protected List<CharacterListTableDataForBattle> GetPartyItemDataList()
    {
        return mPartyTvc.GetItemDataList();
    }

    protected List<CharacterListTableDataForBattle> GetEnemyItemDataList()
    {
        return mEnemyTvc.GetItemDataList();
    }

    //--------------------------------------------
    // その他

    protected void ResetPartyItemDataListFromPosId()
    {
        // Resets each row's position ids, then sorts the list returned by GetPartyItemDataList in
        // place, ascending by mNowPositionId. No display refresh happens here.
        List<CharacterListTableDataForBattle> itemList = GetPartyItemDataList();
        foreach (CharacterListTableDataForBattle itemData in itemList)
        {
            itemData.ResetPositionId();
        }

        itemList.Sort(delegate (CharacterListTableDataForBattle a, CharacterListTableDataForBattle b)
        {
            // The result is negative, zero or positive as a's position is below, equal to or above
            // b's.
            return a.mNowPositionId - b.mNowPositionId;
        });
    }


    //--------------------------------------------

    protected abstract void OnClickPartyButton(int positionId);

    protected abstract void OnClickEnemyButton(int positionId);
}

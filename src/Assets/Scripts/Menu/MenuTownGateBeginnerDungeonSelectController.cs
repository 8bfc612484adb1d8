/*
 * Lists the released dungeons of kind 1 as numbered menu entries. Selecting one opens a list
 * dialog with the dungeon's name, floors, rests and description, and two options: start the quest
 * or toggle auto-selling. The static sScrollPosition carries the list's scroll offset across scene
 * loads. OnGoToQuest saves it when a quest starts, and the next Start restores it once and resets
 * it to 0.
 */
using System.Text;
using MyLib;

public class MenuTownGateBeginnerDungeonSelectController : AbstractDungeonSelectController,ListDialogEventListener
{
    // スクロール位置保持用
    public static int sScrollPosition = 0;

    private ListDialogController mListDialog = null;

    protected override void Start()
    {
        Log.I("MenuTownGateBeginnerDungeonSelectController#Start");
        base.Start();

        StringBuilder sb = new StringBuilder();
        sb.Append(TextManager.Get(TextManager.KEY.MENU_TOWN_GATE));
        sb.Append(Define.ENTER);
        sb.Append(TextManager.Get(TextManager.KEY.MENU_BEGINNER_DUNGEON));
        base.SetHeaderNaviLabel(sb.ToString());

        MyDatabase db = MyDatabase.Instance;
        var list = db.GetDungeonMasterTable().SelectDungeonInfoFromKindId(1);
        for (int i = 0; i < list.Count; i ++)
        {
            var i2 = list[i];

            StringBuilder sb2 = new StringBuilder();
            // Numbering counts every entry, including unreleased ones, so gaps can appear; for
            // example, if the second dungeon is unreleased, the rows read 1. and 3.
            sb2.Append(i + 1);
            sb2.Append(Define.PERIOD);
            sb2.Append(Define.SPACE);
            sb2.Append(TextManager.Get(i2.nameDefine));
            if(i2.releaseFlg)
            {
                // The entry is keyed by dungeon id, and that id comes back as the index in
                // OnClickMenuButton.
                AddItemData(i2.id, sb2.ToString());
            }
        }
        UpdateContents();
        // Contents are filled before the scroll is set, so the position applies to the full list;
        // resetting it afterwards means a later normal entry starts at the top.
        SetScrollPosition(sScrollPosition);
        sScrollPosition = 0;
        UpdateContents();
    }

    protected override void OnClickReturnButton()
    {
        BgmManager.PlaySound(Define.SOUND_CANCEL);
        LoadSceneManager.BackScene();
    }
    protected override void OnClickMenuButton(int index)
    {
        Log.I("MenuTownGateBeginnerDungeonSelect#OnClickMenuButton index=" + index);
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        // Here index is the dungeon id given to AddItemData, not the row number, so it is used
        // directly as the primary key.
        mSelectedDungeonId = index;

        MyDatabase db = MyDatabase.Instance;
        TextMasterTable tmt = db.GetTextMasterTable();
        var dung = db.GetDungeonMasterTable().SelectFromPrimaryKey(index);

        var builder = new ListDialogBuilder();
        builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_GO_TO_STAGE_CONFIRM));

        StringBuilder sb = new StringBuilder();
        sb.Append(TextManager.Get(tmt.SelectFromPrimaryKey(dung.nameId).define)).Append(Define.ENTER).Append(Define.ENTER);
        sb.Append(TextManager.Get(TextManager.KEY.LABEL_FLOOR_NUM)).Append(dung.floorNum).Append(Define.ENTER);
        sb.Append(TextManager.Get(TextManager.KEY.LABEL_RESTABLE_NUM)).Append(dung.restNum).Append(Define.ENTER).Append(Define.ENTER);
        sb.Append(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(dung.descriptionId).define));

        builder.SetMessage(sb.ToString(), 400);

        builder.SetListItemArray(new string[]{
            TextManager.Get(TextManager.KEY.LABEL_QUEST_MODE),
            GetAutoSellingLabel()
        });
        builder.SetListDialogEventListener(this);
        builder.SetCancelButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), true);
        mListDialog = builder.Show(mBackground);
    }

    public void OnClickListDialogItemButton(int tag, int index)
    {
        Log.I("MenuTownGateBeginnerDungeonSelect#OnClickListDialogItemButton index=" + index);

        switch (index)
        {
        case 0:
            GoToQuest(mSelectedDungeonId);
            break;
        case 1:
            // Index 1 toggles auto-selling and passes the open dialog along, and the dialog stays
            // open.
            ToggleAutoSellingSetting(mListDialog);
            break;
        default:
            break;
        }
    }
    public void OnClickListDialogReturnButton(int tag)
    {
        Log.I("MenuTownGateBeginnerDungeonSelect#OnClickListDialogReturnButton");
        // nop
    }

    protected override void OnGoToQuest()
    {
        // 選択が終わったら、今のスクロール位置を保持しておく
        sScrollPosition = GetScrollPosition();
    }
}

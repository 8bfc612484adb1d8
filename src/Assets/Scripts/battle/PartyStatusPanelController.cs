/*
 * Shows one party member's status inside the option status screen and lets the player switch pages
 * or open skill editing. OnShowStatus reads the selected member's party capture row and fills the
 * header info, portrait, stats, five equipment slots and characteristics text. The page buttons
 * toggle which sub-panels are active. Page three hides the other panel and makes the portrait
 * fully opaque, while the other pages restore the alpha that OnInit saved. The skill set button
 * notifies the stored listener and hands the matching temporary skill info to
 * SkillSetPanelController, whose close callback brings the status view back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Collections.Generic;
using MyLib;
using UnityEngine.Events;

/**
 * パーティメンバーステータス画面制御クラス
 */
public class PartyStatusPanelController : AbstractOptionStatusPanelController
{

  // 画面ボタン--目次
  [SerializeField]
  private GameObject mShowStatusPanel;
  // 画面ボタン--スキル変更
  [SerializeField]
  private GameObject mSkillSetPanel;
  [SerializeField]
  private GameObject mOtherPanel;

  [SerializeField]
  private GameObject mStatusPanel;
  [SerializeField]
  private GameObject mEquipmentPanel;
  [SerializeField]
  private GameObject mCharacteristicsPanel;

  [SerializeField]
  private Button mPageOneButton;
  [SerializeField]
  private Button mPageTwoButton;
  [SerializeField]
  private Button mPageThreeButton;
  [SerializeField]
  private Button mSkillSetButton;
  [SerializeField]
  private Button mAboutSkillSetButton;

  // キャラクター画像
  [SerializeField]
  private Image mCharacter;

  // 装備品たち
  [SerializeField]
  private Image mEquip1Icon;
  [SerializeField]
  private Image mEquip2Icon;
  [SerializeField]
  private Image mEquip3Icon;
  [SerializeField]
  private Image mEquip4Icon;
  [SerializeField]
  private Image mEquip5Icon;
  [SerializeField]
  private Text mEquip1;
  [SerializeField]
  private Text mEquip2;
  [SerializeField]
  private Text mEquip3;
  [SerializeField]
  private Text mEquip4;
  [SerializeField]
  private Text mEquip5;
  // 得意な戦い
  [SerializeField]
  private Text Characteristics;

  // キャラクター画像の元々のアルファ値
  private float mDefaultCharacterColorAlpha;

  /// <summary>
  /// Temporary skill states for all members, matched to the selected member by position id; this
  /// stays null until SetTmpActiveSkillsInfoListAndListener is called.
  /// </summary>
  private List<TmpActiveSkillsInfo> mTmpSkillsInfoList;

  // スキル変更ボタンのリスナー
  private OnChangeSkillEventListener mListener;

  public override void Init()
  {

    base.Init();

    // Every Init starts on page one with the portrait alpha restored from the value OnInit
    // records.
    ResetPanelNumber();
  }

  // スキル選択のための値を入れる
  public void SetTmpActiveSkillsInfoListAndListener(List<TmpActiveSkillsInfo> tmpSkillsInfoList, OnChangeSkillEventListener listener)
  {
    // Both references are stored as given; OnClickSkillSetButton uses them without a null check,
    // so this must run before that button can be pressed.
    mTmpSkillsInfoList = tmpSkillsInfoList;
    mListener = listener;
  }

  protected override void OnInit()
  {
    var color = mCharacter.color;
    mDefaultCharacterColorAlpha = color.a;

    // 目次のボタンのイベントにリスナーを登録
    mPageOneButton.onClick.AddListener(OnClickPageOneButton);
    mPageTwoButton.onClick.AddListener(OnClickPageTwoButton);
    mPageThreeButton.onClick.AddListener(OnClickPageThreeButton);
    // スキル買い替えボタンのリスナーを登録
    mSkillSetButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_SKILL_CHANGE);
    mSkillSetButton.onClick.AddListener(OnClickSkillSetButton);
    mAboutSkillSetButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_ABOUT_SKILL_CHANGE);
    mAboutSkillSetButton.onClick.AddListener(OnClickAboutSkillSetButton);
  }

  protected override void OnShowStatus()
  {
    var data = GetSelectedData();
    var db = MyDatabase.Instance;
    // The selected list entry's mItemId is used as the party capture primary key.
    var partyCaptureData = db.GetPartyCaptureTable().SelectFromPrimaryKey(data.mItemId);

    // キャラクター情報
    SetCharInfo(StatusUtil.GetCharactersIcon(partyCaptureData.raceId, partyCaptureData.sexId),
      ResourceManager.GetNumIcon(data.mNowPositionId),
      partyCaptureData.name,
      StatusUtil.GetSexText(partyCaptureData.sexId),
      partyCaptureData.level.ToString(),
      partyCaptureData.soulPoint.ToString(),
      partyCaptureData.raceId,
      partyCaptureData.jobId
    );

    // キャラクター絵
    mCharacter.sprite = StatusUtil.GetCharactersImage(partyCaptureData.raceId, partyCaptureData.sexId);

    // ステータス
    SetStatus(StatusUtil.GetDefaultStatus(partyCaptureData, null));

    var itemCaptureTable = db.GetItemCaptureTable();
    // 装備アイテム取得
    var equipItemCaptureData = new List<ItemCaptureData>();
    // Equipment slots are numbered 1 to 5, so i + 1 is the slot. An empty slot gets a blank
    // ItemCaptureData, which keeps the list five long and index-aligned with the icon and text
    // arrays below.
    for (int i = 0; i < 5; i++)
    {
      var cap = itemCaptureTable.SelectFromEquipmentIds(partyCaptureData.id, i + 1);
      if (cap == null)
      {
        // 装備品なし
        cap = new ItemCaptureData();
      }
      equipItemCaptureData.Add(cap);
    }

    var equipIcons = new Image[]
        {
          mEquip1Icon, mEquip2Icon, mEquip3Icon, mEquip4Icon, mEquip5Icon
        }
    ;
    var equipText = new Text[]
        {
          mEquip1, mEquip2, mEquip3, mEquip4, mEquip5
        }
    ;
    for (int i = 0; i < equipItemCaptureData.Count; i++)
    {
      // When there is no master row, as with the blank placeholder, the icon is hidden and the
      // 'none' label is shown.
      var itemData = db.GetItemMasterTable().SelectFromPrimaryKey(equipItemCaptureData[i].itemId);
      if (itemData == null)
      {
        // 何も装備していない
        equipIcons[i].gameObject.SetActive(false);
        equipText[i].text = TextManager.Get(TextManager.KEY.LABEL_EQUIP_NONE);
      }
      else
      {
        // 装備してるのでアイコンを表示
        equipIcons[i].gameObject.SetActive(true);
        equipIcons[i].sprite = StatusUtil.GetItemIcon(itemData.iconId);

        StringBuilder sb = new StringBuilder();
        // The item's nameId points to a text master row whose define is the key passed to
        // TextManager.
        sb.Append(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(itemData.nameId).define));
        equipText[i].text = sb.ToString();
      }
    }

    // 得意な戦い
    Characteristics.text = StatusUtil.GetCharacteristicsText(partyCaptureData.raceId, partyCaptureData.jobId);
  }

  /// <summary>
  /// パネルの番号をリセットする
  /// </summary>
  private void ResetPanelNumber()
  {
    // Same layout as page one, but without the log line or button sound.
    mCharacteristicsPanel.SetActive(false);
    mStatusPanel.SetActive(true);
    mEquipmentPanel.SetActive(true);
    mOtherPanel.SetActive(true);

    ResetCharacterImage();
  }

  /**
   * １ページクリック
   */
  private void OnClickPageOneButton()
  {
    Log.I("PartyStatusPanelController#OnClickPageOneButton");
    BgmManager.PlaySound(Define.SOUND_BUTTON);

    mCharacteristicsPanel.SetActive(false);
    mStatusPanel.SetActive(true);
    mEquipmentPanel.SetActive(true);
    mOtherPanel.SetActive(true);

    ResetCharacterImage();
  }

  /**
   * ２ページクリック
   */
  private void OnClickPageTwoButton()
  {
    Log.I("PartyStatusPanelController#OnClickPageTwoButton");
    BgmManager.PlaySound(Define.SOUND_BUTTON);

    mStatusPanel.SetActive(false);
    mEquipmentPanel.SetActive(false);
    mCharacteristicsPanel.SetActive(true);
    mOtherPanel.SetActive(true);

    ResetCharacterImage();
  }

  /**
   * ３ページクリック
   */
  private void OnClickPageThreeButton()
  {
    Log.I("PartyStatusPanelController#OnClickPageThreeButton");
    BgmManager.PlaySound(Define.SOUND_BUTTON);

    // Page three only hides the other panel and leaves the status, equipment and characteristics
    // panels as they were, so what stays visible depends on the page shown before it.
    mOtherPanel.SetActive(false);

    var color = mCharacter.color;
    // This full opacity is undone by ResetCharacterImage on pages one and two.
    color.a = 1;
    mCharacter.color = color;
  }

  private void ResetCharacterImage()
  {
    var color = mCharacter.color;
    color.a = mDefaultCharacterColorAlpha;
    mCharacter.color = color;
  }

  /**
   * スキルを変更するボタンをクリック
   */
  private void OnClickSkillSetButton()
  {
    Log.I("PartyStatusPanelController#OnClickSkillSetButton");
    BgmManager.PlaySound(Define.SOUND_BUTTON);

    // The listener is told before the skill panel opens.
    mListener.OnSkillChanged();

    // 目次を非表示、スキル変更ページ表示
    var data = GetSelectedData();
    var db = MyDatabase.Instance;
    var partyCaptureData = db.GetPartyCaptureTable().SelectFromPrimaryKey(data.mItemId);

    TmpActiveSkillsInfo skillsInfo = null;
    // All entries are scanned. If several share the position id the last one wins; if none match,
    // skillsInfo stays null and is passed on as null.
    foreach (var tmp in mTmpSkillsInfoList)
    {
      if (tmp.mNowPositionId == data.mNowPositionId)
      {
        skillsInfo = tmp;
      }
    }

    mShowStatusPanel.SetActive(false);
    mSkillSetPanel.SetActive(true);
    var skillSetPanelController = mSkillSetPanel.GetComponent<SkillSetPanelController>();
    // Init runs on every open. ShowList then gets the capture row, the temporary info and a close
    // callback that shows the status view again on page one.
    skillSetPanelController.Init();
    skillSetPanelController.ShowList(partyCaptureData, skillsInfo, () =>
    {
      // 目次を表示、スキル変更ページ非表示
      mShowStatusPanel.SetActive(true);
      mSkillSetPanel.SetActive(false);
      ResetPanelNumber();
    });
  }

  private void OnClickAboutSkillSetButton()
  {
    Log.I("PartyStatusPanelController#OnClickAboutSkillSetButton");
    BgmManager.PlaySound(Define.SOUND_BUTTON);

    SimpleDialogBuilder builder = new SimpleDialogBuilder();
    builder.SetHeight(350);
    builder.SetTitle(TextManager.Get(TextManager.KEY.LABEL_ABOUT_SKILL_CHANGE));

    var sb = new StringBuilder();
    builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_ABOUT_SKILL_CHANGE));

    builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), () =>
    {
    });

    builder.SetSingleButton(true);
    builder.Show(mBackground);
  }
}

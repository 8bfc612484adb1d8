/*
 * Shows the status of one opponent character in a player-versus battle. OnShowStatus reloads the
 * received opponent data file and picks the build set whose real position id matches the selected
 * entry. It then fills the header, portrait, base stats, up to three skill buttons and the
 * opponent-name header. Skill buttons open a skill spec dialog and the equipment button opens the
 * equipment list of the build that OnShowStatus found.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MyLib;
using UnityEngine.Events;

/**
 * ステータスプレイヤーメニュー画面制御クラス
 */
public class PlayerEnemyStatusPanelController : AbstractOptionStatusPanelController
{
  // キャラクター画像
  [SerializeField]
  private Image mCharacter;
  // スキルボタン
  [SerializeField]
  private Button mSkillOneButton;
  [SerializeField]
  private Button mSkillTwoButton;
  [SerializeField]
  private Button mSkillThreeButton;
  [SerializeField]
  private Button mEquipButton;

  /// <summary>
  /// The build shown last. It is null until a matching OnShowStatus, and OnClickEquipButton reads
  /// it without a check.
  /// </summary>
  private StatusManagerBuildSet mShowData;


  protected override void OnInit()
  {
    // 装備アイテム一覧のダイアログを登録
    mEquipButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_EQUIPMENT);
    mEquipButton.onClick.AddListener(OnClickEquipButton);
  }

  protected override void OnShowStatus()
  {
    // 表示するステータスにアクセスするためのインデックスを作る
    var listData = GetSelectedData();

    // The file is read again on every show, so a newer received file takes effect the next time
    // this runs.
    PvDataStruct pvDataStruct = DataSerializer.GetData<PvDataStruct>(Define.FILE_NAME_OF_RECV_PVDATA);

    mShowData = null;
    // There is no break, so the last build with a matching position id is used.
    foreach (var data in pvDataStruct.mBuildSet)
    {
      // 選択中のデータを取得
      if (data.GetRealPositionId() == listData.mNowPositionId)
      {
        mShowData = data;
      }
    }
    // Without a match the method returns before touching any widget, which leaves the previous
    // display on screen and mShowData null.
    if (mShowData == null)
    {
      // バグってます
      return;
    }

    // 画面表示系
    var db = MyDatabase.Instance;
    var textMasterTable = db.GetTextMasterTable();

    SetCharInfo(
        StatusUtil.GetCharactersIcon(mShowData.GetRaceId(), mShowData.GetSexId()),
        ResourceManager.GetNumIcon(listData.mNowPositionId),
        mShowData.GetName(),
        StatusUtil.GetSexText(mShowData.GetSexId()),
        mShowData.GetLevel().ToString(),
        mShowData.GetSp().ToString(),
        mShowData.GetRaceId(),
        mShowData.GetJobId()
    );

    // キャラクター絵
    mCharacter.sprite = StatusUtil.GetCharactersImage(mShowData.GetRaceId(), mShowData.GetSexId());

    SetStatus(mShowData.GetOrgStatus());


    var skillTable = db.GetSkillMasterTable();

    // スキル
    var skillButtons = new Button[] {
      mSkillOneButton, mSkillTwoButton, mSkillThreeButton
    };

    // スキル
    List<int> skillIds = mShowData.GetActiveSkillIds();
    List<int> skillLevel = mShowData.GetActiveSkillLevels();

    for (int i = 0; i < skillButtons.Length; i++)
    {
      // Buttons beyond the skill count are blanked and lose their listeners; for example, two
      // skills leave the third button empty.
      if (i >= skillIds.Count)
      {
        skillButtons[i].transform.FindChild("Text").gameObject.GetComponent<Text>().text = "";
        skillButtons[i].onClick.RemoveAllListeners();
        continue;
      }
      // These copies are made inside the loop so that each delegate captures its own id and level.
      var skillId = skillIds[i];
      var level = skillLevel[i];
      skillButtons[i].transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(textMasterTable.SelectFromPrimaryKey(skillTable.SelectFromPrimaryKey(skillId).nameId).define);
      //ボタンのリスナーを登録
      skillButtons[i].onClick.RemoveAllListeners();
      // Clearing the listeners just before this keeps repeated shows from stacking handlers on one
      // button.
      skillButtons[i].onClick.AddListener(delegate() { OnClickSkillButton(skillId, level); });
    }



    SetHeaderDungeonNameLabel("vs " + pvDataStruct.mName);
  }

  /**
  * スキルクリック
  */
  private void OnClickSkillButton(int skillId, int skillLevel)
  {
    Log.I("PlayerEnemyStatusPanelController#OnClickSkillButton");
    BgmManager.PlaySound(Define.SOUND_BUTTON);

    //ラベルに表示
    var builder = new SkillSpecDialogBuilder();
    builder.SetSkillSpec(skillId, skillLevel);
    builder.Show(mBackground);
  }

  /**
   * 装備アイテムクリック
   */
  private void OnClickEquipButton()
  {
    Log.I("PlayerEnemyStatusPanelController#OnClickEquipButton");
    BgmManager.PlaySound(Define.SOUND_BUTTON);

    var builder = new EquipItemDialogBuilder();
    builder.SetEquipItemInfoList(mShowData.GetEquipItemInfos());
    builder.Show(mBackground);
  }

}

/*
 * Fills the status panel for the selected enemy from the master tables, and hides or gates parts
 * of it by the capture table's releaseLevel for that enemy. Stats are shown from level 1, skill
 * details from level 2, and elements and resistances from level 3. Below each threshold a blind
 * button covers the area or replaces the skill click, and tapping it opens a one-button dialog
 * showing a message plus the threshold number. OnInit wires the blind buttons once, while
 * OnShowStatus rewires the three skill buttons on every call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using MyLib;

/// <summary>
/// 敵のステータス表示パネル制御クラス
/// </summary>
public class EnemyStatusPanelController : AbstractOptionStatusPanelController
{

	/// <summary>
	/// Covers the stat area while releaseLevel is below 1.
	/// </summary>
	[SerializeField]
	private Button mStatusBlindButton;

	/// <summary>
	/// Covers the element info while releaseLevel is below 3.
	/// </summary>
	[SerializeField]
	private Button mElementBlindButton;

	[SerializeField]
	private Button mResistBlindButton;
	
	/// <summary>
	/// Three fixed slots, so an enemy with more than three active skills shows only the first
	/// three.
	/// </summary>
	[SerializeField]
	private Button mSkillOneButton;

	[SerializeField]
	private Button mSkillTwoButton;

	[SerializeField]
	private Button mSkillThreeButton;

	protected override void OnInit()
	{
		mStatusBlindButton.onClick.AddListener(OnClickStatusBlindButton);
		mElementBlindButton.onClick.AddListener(OnClickElementBlindButton);
		// The resist cover reuses the element handler because both use threshold 3.
		mResistBlindButton.onClick.AddListener(OnClickElementBlindButton);
	}

	protected override void OnShowStatus()
	{
		
		CharacterListTableDataForBattle data = GetSelectedData();

		MyDatabase myDatabase = MyDatabase.Instance;

		// data.mItemId is used as the enemy master key, and that row's id then keys the capture
		// table.
		EnemyMasterData enemyMasterData = myDatabase.GetEnemyMasterTable().SelectFromPrimaryKey(data.mItemId);
		int releaseLevel = myDatabase.GetEnemyCaptureTable().SelectFromPrimaryKey(enemyMasterData.id).releaseLevel;// 1以上で戦闘ステータス、2以上でスキル、3以上で属性・耐性を表示
		TextMasterTable textMasterTable = myDatabase.GetTextMasterTable();

		SetCharInfo(ResourceManager.GetEnemyIcon(enemyMasterData.iconId),
			ResourceManager.GetNumIcon(data.mNowPositionId),
			TextManager.Get(textMasterTable.SelectFromPrimaryKey(enemyMasterData.nameId).define),
			MyLib.Define.HYPHEN, MyLib.Define.HYPHEN, MyLib.Define.HYPHEN, enemyMasterData.raceId, enemyMasterData.jobId);

		SetStatus(enemyMasterData);

		// スキル
		SkillMasterTable skillMasterTable = myDatabase.GetSkillMasterTable();

		Button[] buttons = new Button[] { mSkillOneButton, mSkillTwoButton, mSkillThreeButton };
		// Ids and levels are parsed separately and paired by index, so activeSkillLevels needs an
		// entry for each of the first three ids.
		List<int> skillIds = StatusUtil.ParseIdsTextToInt(enemyMasterData.activeSkillIds);
		List<int> skillLevels = StatusUtil.ParseIdsTextToInt(enemyMasterData.activeSkillLevels);
		for (int i = 0; i < buttons.Length; i++)
		{
			// Unused slots get empty text and no listener, so tapping them does nothing.
			if (i >= skillIds.Count)
			{
				buttons[i].transform.FindChild("Text").gameObject.GetComponent<Text>().text = string.Empty;
				buttons[i].onClick.RemoveAllListeners();
				continue;
			}
			// These loop-local copies let each lambda capture its own id and level instead of the
			// shared loop counter.
			int skillId = skillIds[i];
			int skillLevel = skillLevels[i];
			
			// スキル名
			buttons[i].transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(textMasterTable.SelectFromPrimaryKey(skillMasterTable.SelectFromPrimaryKey(skillId).nameId).define);
			
			buttons[i].onClick.RemoveAllListeners(); // エネミー情報の覗き見を超えるとリスナが残ってしまうのでまず取り除く
			// At level 2 or more a tap opens the skill spec dialog, and below that it opens the
			// blind dialog; the skill name text is set in both cases.
			if (1 < releaseLevel)
			{
				buttons[i].onClick.AddListener(() => OnClickSkillButton(skillId, skillLevel));
			}
			else
			{
				buttons[i].onClick.AddListener(OnClickSkillBlindButton);
			}
		}

		// Each cover is active exactly while releaseLevel is under its threshold. For example,
		// level 2 hides the stat cover and shows both the element and resist covers.
		mStatusBlindButton.gameObject.SetActive(1 > releaseLevel);
		mElementBlindButton.gameObject.SetActive(3 > releaseLevel);
		mResistBlindButton.gameObject.SetActive(3 > releaseLevel);

	}

	/// <summary>
	/// ステータスボタンの覗いたときのダイアログ
	/// </summary>
	private void OnClickStatusBlindButton()
	{
		MyLib.Log.I("EnemyStatusPanelController#OnClickStatusBlindButton");

		BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

		//確認ダイアログ
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetHeight(350);
		builder.SetTitle(MyLib.TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
		System.Text.StringBuilder builder2 = new System.Text.StringBuilder();
		builder2.Append(MyLib.TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NEED_SPECIAL_SKILL_1));
		// The appended 1 matches the stat threshold in OnShowStatus; the element and skill dialogs
		// append 3 and 2 in the same way.
		builder2.Append(1);
		builder.SetMessage(builder2.ToString());
		builder.SetPositiveButton(MyLib.TextManager.Get(TextManager.KEY.LABEL_OK), () => {
		});
		
		builder.SetSingleButton(true);
		builder.Show(this.mBackground);

	}

	/// <summary>
	/// 属性ボタンやスキル抵抗ボタンの覗いたときのダイアログ
	/// </summary>
	private void OnClickElementBlindButton()
	{
		MyLib.Log.I("EnemyStatusPanelController#OnClickElementBlindButton");
		
		BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

		//確認ダイアログ
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetHeight(350);
		builder.SetTitle(MyLib.TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
		System.Text.StringBuilder builder2 = new System.Text.StringBuilder();
		builder2.Append(MyLib.TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NEED_SPECIAL_SKILL_1));
		builder2.Append(3);
		builder.SetMessage(builder2.ToString());
		builder.SetPositiveButton(MyLib.TextManager.Get(TextManager.KEY.LABEL_OK), () =>
		{
		});

		builder.SetSingleButton(true);
		builder.Show(this.mBackground);
	}

	/// <summary>
	/// スキル名ボタンの覗いたときのダイアログ
	/// </summary>
	private void OnClickSkillBlindButton()
	{
		MyLib.Log.I("EnemyStatusPanelController#OnClickSkillBlindButton");
		
		BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

		//確認ダイアログ
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetHeight(350);
		builder.SetTitle(MyLib.TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
		System.Text.StringBuilder builder2 = new System.Text.StringBuilder();
		builder2.Append(MyLib.TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NEED_SPECIAL_SKILL_1));
		builder2.Append(2);
		builder.SetMessage(builder2.ToString());
		builder.SetPositiveButton(MyLib.TextManager.Get(TextManager.KEY.LABEL_OK), () =>
		{
		});

		builder.SetSingleButton(true);
		builder.Show(this.mBackground);
	}

	/// <summary>
	/// スキル名をクリックした時のコールバック
	/// </summary>
	private void OnClickSkillButton(int skillId, int skillLevel)
	{
		MyLib.Log.I("EnemyStatusPanelController#OnClickSkillButton");
		
		BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

		// スキル説明ダイアログ
		SkillSpecDialogBuilder builder = new SkillSpecDialogBuilder();
		// Shows the spec at the level this enemy uses, as captured when the panel was last shown.
		builder.SetSkillSpec(skillId, skillLevel);
		builder.Show(this.mBackground);
	}
}

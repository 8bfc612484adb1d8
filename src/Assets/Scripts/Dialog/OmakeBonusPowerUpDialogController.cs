/*
 * Shows a dialog where bonus points are spent to raise 26 bonus levels, shown over tabs of item
 * rows. SetDialog copies the levels from database row 1 into mTmpLevels, wires the row and tab
 * buttons, and draws tab 0. Each tab maps its visible rows onto a slice of that array: tab 0 uses
 * indices 0–4, tab 1 uses 5–11, and the startNum formula puts tab 2 at 12–18 and tab 3 at 19–25. A
 * level-up tap pays that row's cost from its table, raises the level, writes the whole array back
 * to row 1, saves, and redraws. Closing or ForceFinish tells the listener whether any level went
 * up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MyLib;

/**
 * おまけボーナスステータスレベルアップ
 */
public class OmakeBonusPowerUpDialogController : AlertDialogController
{
	/// <summary>
	/// 最低の高さ.
	/// </summary>
	public static readonly int MIN_HEIGHT = 1036;

	/// <summary>
	/// 次のレベルまでに必要なポイント.
	/// </summary>
	private static class ExpTable
	{
		/// <summary>
		/// ステータスのレベル
		/// </summary>
		public static readonly long[] STATUS = 
		{
			11, 15, 19, 25, 32, 41, 52, 67, 84, 106, 
			133, 167, 207, 257, 318, 391, 479, 585, 711, 862, 
			1041, 1252, 1501, 1793, 2135, 2534, 2997, 3534, 4154, 4867, 
			5685, 6622, 7691, 8906, 10285, 11844, 13602, 15580, 17799, 20282, 
			23053, 26138, 29564, 33360, 37555, 42181, 47271, 52858, 58978, 65667, 
			72962, 80902, 89526, 98875, 108990, 119913, 131685, 144350, 157951, 172531, 
			188132, 204799, 222573, 241498, 261615, 282966, 305591, 329530, 354821, 381501, 
			409606, 439171, 470228, 502809, 536943, 572657, 609976, 648924, 689521, 731788, 
			775739, 821390, 868752, 917835, 968645, 1021186, 1075461, 1131468, 1189205, 1248665, 
			1309841, 1372722, 1437296, 1503547, 1571457, 1641007, 1712174, 1784935, 1859263, 1935130, 
			2012506, 2091359, 2171656, 2253361, 2336437, 2420847, 2506551, 2593509, 2681678, 2771015, 
			2861476, 2953017, 3045592, 3139155, 3233659, 3329056, 3425299, 3522340, 3620131, 3718624, 
			3817770, 3917521, 4017828, 4118643, 4219919, 4321608, 4423663, 4526037, 4628685, 4731560, 
			4834618, 4937813, 5041103, 5144445, 5247796, 5351115, 5454362, 5557497, 5660481, 5763277, 
			5865848, 5968158, 6070172, 6171856, 6273178, 6374106, 6474608, 6574656, 6674220, 6773273, 
			6871789, 6969742, 7067108, 7163862, 7259983, 7355449, 7450239, 7544333, 7637714, 7730364, 
			7822267, 7913406, 8003767, 8093336, 8182100, 8270047, 8357166, 8443446, 8528877, 8613452, 
			8697161, 8779998, 8861956, 8943029, 9023212, 9102500, 9180890, 9258378, 9334962, 9410640, 
			9485411, 9559272, 9632225, 9704269, 9775404, 9845633, 9914956, 9983376, 10050895, 10117515, 
			10183240, 10248074, 10312020, 10375082, 10437265, 10498575, 10559016, 10618593, 10677313, 10735181, 
			10792203, 10848386, 10903736, 10958260, 11011964, 11064856, 11116944, 11168234, 11218734, 11268452, 
			11317395, 11365572, 11412990, 11459657, 11505582, 11550773, 11595237, 11638983, 11682020, 11724356, 
			11765998, 11806956, 11847238, 11886852, 11925808, 11964113, 12001776, 12038805, 12075208, 12110994, 
			12146171, 12180748, 12214733, 12248134, 12280959, 12313217, 12344916, 12376063, 12406668, 12436737,
		    12466278, 12495301, 12523812, 12551819, 12579330, 12606352, 12632893, 12658960, 12684561, 12709703,
		    0
		};
		
		/// <summary>
		/// 過去レベル耐性のレベル
		/// </summary>
		public static readonly long[] RESIST = 
		{
			25, 67, 167, 391, 862, 1793, 3534, 6622, 11844, 20282,
			33360, 52858, 80902, 119913, 172531, 241498, 329530, 439171, 572657, 731788,
			917835, 1131468, 1372722, 1641007, 1935130, 2253361, 2593509, 2953017, 3329056, 3718624,
			4118643, 4526037, 4937813, 5351115, 5763277, 6171856, 6574656, 6969742, 7355449, 7730364,
			8093336, 8443446, 8779998, 9102500, 9410640, 9704269, 9983376, 10248074, 10498575, 10735181,
			0
		};
		
		/// <summary>
		/// 最初に戻るまでの残りターンのレベル
		/// </summary>
		public static readonly long[] TURN = 
		{
			13, 19, 28, 41, 59, 84, 119, 167, 231, 318,
			433, 585, 783, 1041, 1371, 1793, 2327, 2997, 3833, 4867,
			6138, 7691, 9574, 11844, 14562, 17799, 21630, 26138, 31414, 37555, 
			44666, 52858, 62249, 72962, 85126, 98875, 114348, 131685, 151031, 172531,
			196330, 222573, 251405, 282966, 317394, 354821, 395373, 439171, 486326, 536943,
			591114, 648924, 710445, 775739, 844856, 917835, 994699, 1075461, 1160121, 1248665,
			1341069, 1437296, 1537296, 1641007, 1748357, 1859263, 1973631, 2091359, 2212335, 2336437,
			2463540, 2593509, 2726203, 2861476, 2999178, 3139155, 3281249, 3425299, 3571145, 3718624,
			3867573, 4017828, 4169226, 4321608, 4474813, 4628685, 4783069, 4937813, 5092770, 5247796,
			5402750, 5557497, 5711905, 5865848, 6019204, 6171856, 6323693, 6474608, 6624500, 6773273,
			0
		};
		
		/// <summary>
		/// すべてのダンジョンで休むまでのレベル
		/// </summary>
		public static readonly long[] REST = 
		{
			32, 106, 318, 862, 2135, 4867, 10285, 20282, 37555, 65667,
			0
		};
		
		/// <summary>
		/// すべてのダンジョンではじめに回復するレベル
		/// </summary>
		public static readonly long[] HEAL = 
		{
			106, 862, 4867, 20282, 65667,
			0
		};
		
		/// <summary>
		/// １戦闘ではじめに現れる敵のHP
		/// </summary>
		public static readonly long[] ENEMY_HP = 
		{
			25, 67, 167, 391, 862, 1793, 3534, 6622, 11844, 20282,
			33360, 52858, 80902, 119913, 172531, 241498, 329530, 439171, 572657, 731788,
			0
		};
		
		/// <summary>
		/// 散った日から戻ってきてから次に散るまでに集めるOMKPのレベル
		/// </summary>
		public static readonly long[] RETURN_EXP = 
		{
			318, 4867, 37555, 172531, 536943,
			0
		};
	}

	/// <summary>
	/// 残りのおまけポイント
	/// </summary>
	[SerializeField] Text mHavePoint;

	/// <summary>
	/// アイテム一覧
	/// </summary>
	[SerializeField] GameObject[] mItems;
	
	/// <summary>
	/// タブボタン一覧
	/// </summary>
	[SerializeField] Button[] mTabButtons;

	/// <summary>
	/// ヘルプボタン
	/// </summary>
	[SerializeField] Button mHelpButton;

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	[SerializeField] Button mCloseButton;
	
	/// <summary>
	/// Kind label of each item row, in the same order as mItems; SetItemButtons addresses it by
	/// visible row j, not by position in mTmpLevels.
	/// </summary>
	private List<Text> mItemTexts = new List<Text>();

	/// <summary>
	/// Level-up button of each item row, parallel to mItemTexts; its Val and Text children show the
	/// bonus values and the cost of the next level.
	/// </summary>
	private List<Button> mItemButtons = new List<Button>();

	/// <summary>
	/// リスナー
	/// </summary>
	private OmakeBonusPowerUpDialogEventListener mListener;

	/// <summary>
	/// レベルアップしたかどうか
	/// </summary>
	private bool mIsUp = false;

	/// <summary>
	/// 選げんされているタブのインデックス
	/// </summary>
	private int mNowSelectedTabIndex = -1;

	/// <summary>
	/// レベルを一時的に保存する配列
	/// </summary>
	private int[] mTmpLevels = new int[26];

	/// <summary>
	/// Overridden with an empty body so the base Start logic is not run; all setup happens in
	/// SetDialog.
	/// </summary>
	protected override void Start()
	{
	}

	/// <summary>
	/// ダイアログのセットアップ
	/// </summary>
	/// <param name="baseObj">ダイアログ本体のオブジェクト</param>
	/// <param name="listener">リスナー</param>
	public void SetDialog(GameObject baseObj, OmakeBonusPowerUpDialogEventListener listener)
	{
		mListener = listener;

		SetBase(baseObj);

		MyDatabase database = MyDatabase.Instance;
		TextMasterTable textMasterTable = database.GetTextMasterTable();

		OmakeDungeonBonusCaptureTable table = database.GetOmakeDungeonBonusCaptureTable();
		// All bonus levels live in the single row with primary key 1, and OnClickLevelUpButton
		// writes back to that same row.
		OmakeDungeonBonusCaptureData data = table.SelectFromPrimaryKey(1);
		// Levels must be loaded before ShowItems below, because drawing a tab reads mTmpLevels to
		// pick each row's cost.
		DataToTmp(data);
		
		SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_OMAKE_BONUS_POWERUP));
		
		// Goes through the SetMessage override below, so the text lands in the remaining-points
		// label.
		SetMessage(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_HAVE_OMAKE_BONUS_POINT) + UserData.HaveOmakePoint);
	
		for(int i = 0; i < mItems.Length; i++)
		{
			// Per-iteration copy for the closure: a C# for loop shares one variable across
			// iterations, so capturing i directly would make every button pass mItems.Length.
			int index = i;

			// 種類
			mItemTexts.Add(mItems[index].transform.FindChild("Kind").gameObject.GetComponent<Text>());

			// 上げるボタン
			Button button = mItems[index].transform.FindChild("LevelUpButton").gameObject.GetComponent<Button>();
			button.onClick.AddListener(() =>
			{
				OnClickLevelUpButton(index);
			});
			mItemButtons.Add(button);
		}
		
		// Both row lists are filled by now, so tab 0 can be drawn; calling ShowItems directly
		// skips the same-tab check in OnClickTabButton and plays no sound.
		ShowItems(0);

		// Tab labels by tab position, so mTabButtons must hold no more than these four buttons.
		MyLib.TextManager.KEY[] tmpKeys =
		{
			MyLib.TextManager.KEY.MENU_NORMAL_DUNGEON,
			MyLib.TextManager.KEY.LABEL_STATUS,
			MyLib.TextManager.KEY.LABEL_E_RES,
			MyLib.TextManager.KEY.LABEL_A_RES,
		};
		
		// タブ
		for(int j = 0; j < mTabButtons.Length; j++)
		{
			// Per-iteration copy for the closure, as with the item rows above.
			int index = j;

			Button tabButton = mTabButtons[index];
			tabButton.onClick.AddListener(() =>
			{
				OnClickTabButton(index);
			});
			
			// テキスト
			tabButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = MyLib.TextManager.Get(tmpKeys[index]);
		}


		mHelpButton.onClick.AddListener(OnClickHelpButton);
		
		// The close button is wired to OnFinishLevelUp, which reports to the listener.
		SetButton(ref mCloseButton, MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_CLOSE), MyLib.Define.SOUND_CANCEL, OnFinishLevelUp);
	}
	
	
	/// <summary>
	/// 最低の高さを返す.
	/// </summary>
	/// <returns>The minimum height.</returns>
	protected override int GetMinHeight()
	{
		return MIN_HEIGHT;
	}

	/// <summary>
	/// 高さ設定.
	/// </summary>
	/// <param name="height">Height.</param>
	public override void SetHeight(int height)
	{
		// 高さは指定したのは無視する
	}
	
	/// <summary>
	/// Sets the message.
	/// </summary>
	/// <param name="message">Message.</param>
	public override void SetMessage(string message)
	{
		// Writes into the points label rather than a general message area, so every SetMessage
		// call in this class updates the remaining point total.
		mHavePoint.text = message;
	}

	/// <summary>
	/// タブボタンをタップした.
	/// </summary>
	/// <param name="tabIndex">Tab index.</param>
	private void OnClickTabButton(int tabIndex)
	{
		// 違うタブがタップされた場合
		if(mNowSelectedTabIndex != tabIndex)
		{
			// Sound and redraw happen only when the tab changes; tapping the open tab does
			// nothing.
			BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);
			ShowItems(tabIndex);
		}
	}

	/// <summary>
	/// アイテムを表示.
	/// </summary>
	/// <param name="tabIndex">Tab index.</param>
	private void ShowItems(int tabIndex)
	{
		// Stored first because OnClickLevelUpButton reads it later to find the slice of mTmpLevels
		// and the cost table.
		mNowSelectedTabIndex = tabIndex;
		
		for(int i = 0; i < mTabButtons.Length; i++)
		{
			// Only the tab at tabIndex is highlighted; each tab button needs a
			// HighlightController.
			mTabButtons[i].GetComponent<HighlightController>().SetHighlight(i == tabIndex);
		}
		
		SetItemButtons(tabIndex);
	}

	
	/// <summary>
	/// アイテムボタンの設定.
	/// </summary>
	/// <param name="tabIndex">Tab index.</param>
	private void SetItemButtons(int tabIndex)
	{
		// An itemIndex of -1 means the texts of every row are redrawn.
		SetItemButtons(tabIndex, -1);
	}

	/// <summary>
	/// アイテムボタンの設定.
	/// 変更する場合はとりあえずDB直値.
	/// </summary>
	/// <param name="tabIndex">Tab index.</param>
	/// <param name="itemIndex">Item index.</param>
	private void SetItemButtons(int tabIndex, int itemIndex)
	{
		MyLib.TextManager.KEY[] keys =
		{
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_1,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_2,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_3,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_4,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_5,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_6,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_7,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_8,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_9,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_10,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_11,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_12,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_13,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_14,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_15,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_16,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_17,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_18,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_19,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_20,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_21,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_22,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_23,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_24,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_25,
			MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_26

		};
		
		// Tab 0 shows five rows from index 0; every other tab shows seven rows after those five,
		// e.g. tab 2 starts at 5 + 7 × (2 − 1) = 12, the fireRes slot, and tab 3 at 19.
		int startNum = 0;
		int countNum = 7; // 毎回変わる数
		int countNumInStatus = 5;
		bool itemActive = true;
		
		if(tabIndex == 0)
		{
			countNum = countNumInStatus;
			itemActive = false;
		}
		else
		{
			startNum = countNumInStatus + countNum * (tabIndex - 1);
		}
		
		// Tab 0 has only five rows, so the sixth and seventh row objects are hidden there and
		// shown on other tabs; mItems needs at least seven entries.
		mItems[5].SetActive(itemActive); // レジスト炎
		mItems[6].SetActive(itemActive); // レジスト水
		
		// With a negative itemIndex all texts are redrawn; otherwise only row itemIndex gets new
		// text, but every row's button state is still rechecked because the point total has
		// changed.
		bool isRefresh = itemIndex < 0;
		
		for(int j = 0; j < countNum; j++) // 毎回変わる数
		{
			// The table and bonus chosen per row must match the choice in OnClickLevelUpButton, or
			// the cost shown would differ from the cost paid.
			long[] expTable;
			int bonusValu;

			if(tabIndex == 0)
			{
				if(j == 0)
				{
					expTable = ExpTable.TURN;
					bonusValu = OmakeBonusParam.TURN;
				}
				else if(j == 1)
				{
					expTable = ExpTable.REST;
					bonusValu = OmakeBonusParam.REST;
				}
				else if(j == 2)
				{
					expTable = ExpTable.HEAL;
					bonusValu = OmakeBonusParam.HEAL;
				}
				else if(j == 3)
				{
					expTable = ExpTable.ENEMY_HP;
					bonusValu = OmakeBonusParam.ENEMY_HP;
				}
				else
				{
					expTable = ExpTable.RETURN_EXP;
					bonusValu = OmakeBonusParam.RETURN_EXP;
				}
			}
			else if(tabIndex == 1)
			{
				expTable = ExpTable.STATUS;
				bonusValu = OmakeBonusParam.STATUS;
				if(j == 0)
				{
					// On the status tab the first row, slot 5 (hp), gets twice the STATUS bonus
					// per level.
					bonusValu *= 2;
				}
			}
			else
			{
				// Both resist tabs share the RESIST table and bonus value.
				expTable = ExpTable.RESIST;
				bonusValu = OmakeBonusParam.RESIST;
			}
			
			int level = mTmpLevels[startNum + j];
			// Cost to go from level to level + 1. Each table ends in 0, so a level equal to its
			// count of nonzero entries reads 0, meaning maxed: STATUS allows 250 levels, RESIST 50
			// and TURN 100.
			long nextLevelExp = expTable[level];
			
			if(isRefresh || j == itemIndex)
			{
				mItemTexts[j].text = MyLib.TextManager.Get(keys[j + startNum]);

				// Not maxed: shows the current and next bonus, e.g. level 3 with bonus b shows 3b
				// → 4b, plus the cost of the next level.
				if(0 < nextLevelExp)
				{
					mItemButtons[j].transform.FindChild("Val").gameObject.GetComponent<Text>().text = MyLib.StringUtil.AddNumCode(level * bonusValu) + " → " + MyLib.StringUtil.AddNumCode((level + 1) * bonusValu);
					mItemButtons[j].transform.FindChild("Text").gameObject.GetComponent<Text>().text = nextLevelExp.ToString();
				}
				else
				{
					// Maxed: only the current bonus and the MAX label are shown.
					mItemButtons[j].transform.FindChild("Val").gameObject.GetComponent<Text>().text = MyLib.StringUtil.AddNumCode(level * bonusValu);
					mItemButtons[j].transform.FindChild("Text").gameObject.GetComponent<Text>().text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_MAX);
				}
			}
			
			// Enabled only if the points cover the cost and the item is not maxed; the 0 check is
			// needed because a cost of 0 would always be affordable.
			bool nextInteractable = nextLevelExp <= UserData.HaveOmakePoint && nextLevelExp != 0;
			if(mItemButtons[j].interactable != nextInteractable)
			{
				mItemButtons[j].interactable = nextInteractable;
			}
		}
	}
	
	/// <summary>
	/// ヘルプボタンを押した.
	/// </summary>
	private void OnClickHelpButton()
	{
		BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);
		// This dialog only plays the sound; the listener decides what help to show.
		mListener.OnClickHelpButton();
	}

	/// <summary>
	/// アイテムを上げるボタンを押した.
	/// </summary>
	/// <param name="index">Index.</param>
	public void OnClickLevelUpButton(int index)
	{
		BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

		// Kept until the dialog closes so OnFinishLevelUp can report that at least one level was
		// bought.
		mIsUp = true;

		// Same slice layout as SetItemButtons: index is the visible row, and startNum + index is
		// the slot in mTmpLevels.
		int startNum = 0;
		int countNum = 7;
		int countNumInStatus = 5;
		
		if(mNowSelectedTabIndex > 0)
		{
			startNum = countNumInStatus + countNum * (mNowSelectedTabIndex - 1);
		}
		
		long[] expTable;
		
		// Table choice mirrors SetItemButtons row by row.
		if(mNowSelectedTabIndex == 0)
		{
			if(index == 0)
			{
				expTable = ExpTable.TURN;
			}
			else if(index == 1)
			{
				expTable = ExpTable.REST;
			}
			else if(index == 2)
			{
				expTable = ExpTable.HEAL;
			}
			else if(index == 3)
			{
				expTable = ExpTable.ENEMY_HP;
			}
			else
			{
				expTable = ExpTable.RETURN_EXP;
			}
		}
		else if(mNowSelectedTabIndex == 1)
		{
			expTable = ExpTable.STATUS;
		}
		else
		{
			expTable = ExpTable.RESIST;
		}
		
		// Assumes the row is affordable and not maxed, which SetItemButtons enforces by disabling
		// the button; e.g. TURN at level 0 takes 13 points and moves to level 1.
		UserData.HaveOmakePoint -= expTable[mTmpLevels[startNum + index]];
		mTmpLevels[startNum + index]++;
		
		// Every purchase is written to row 1 and saved at once, not only when the dialog closes.
		OmakeDungeonBonusCaptureTable table = MyDatabase.Instance.GetOmakeDungeonBonusCaptureTable();
		OmakeDungeonBonusCaptureData data = table.SelectFromPrimaryKey(1);
		TmpToData(data);
		table.Update(data);
		UserData.Save();
		
		SetMessage(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_HAVE_OMAKE_BONUS_POINT) + UserData.HaveOmakePoint);
		
		// Redraws only the tapped row's text, then rechecks every button against the new point
		// total.
		SetItemButtons(mNowSelectedTabIndex, index);
	}

	/// <summary>
	/// レベルアップ終了.
	/// </summary>
	private void OnFinishLevelUp()
	{
		// mIsUp is true if any level was bought while the dialog was open.
		mListener.OnFinishLevelUp(mIsUp);
	}
	
	/// <summary>
	/// データから配列に値を入れる.
	/// </summary>
	/// <param name="data">Data.</param>
	private void DataToTmp(OmakeDungeonBonusCaptureData data)
	{
		// Slot order sets the tab layout: 0–4 are the tab 0 rows, 5–11 the status rows and 12–25
		// the resist rows; TmpToData must use the same order.
		int i = 0;
		mTmpLevels[i++] = data.remainderTurn;
		mTmpLevels[i++] = data.restNum;
		mTmpLevels[i++] = data.firstHeal;
		mTmpLevels[i++] = data.enemyMaxHp;
		mTmpLevels[i++] = data.returnExp;
		
		mTmpLevels[i++] = data.hp;
		mTmpLevels[i++] = data.str;
		mTmpLevels[i++] = data.vit;
		mTmpLevels[i++] = data.intl;
		mTmpLevels[i++] = data.agi;
		mTmpLevels[i++] = data.dex;
		mTmpLevels[i++] = data.luk;
		
		mTmpLevels[i++] = data.fireRes;
		mTmpLevels[i++] = data.waterRes;
		mTmpLevels[i++] = data.thunderRes;
		mTmpLevels[i++] = data.windRes;
		mTmpLevels[i++] = data.earthRes;
		mTmpLevels[i++] = data.lightRes;
		mTmpLevels[i++] = data.darkRes;
		mTmpLevels[i++] = data.poisonRes;
		mTmpLevels[i++] = data.paralysisRes;
		mTmpLevels[i++] = data.blindRes;
		mTmpLevels[i++] = data.sleepRes;
		mTmpLevels[i++] = data.panicRes;
		mTmpLevels[i++] = data.silentRes;
		mTmpLevels[i++] = data.deathRes;
	}

	/// <summary>
	/// 配列からデータに値を入れる.
	/// </summary>
	/// <param name="data">Data.</param>
	private void TmpToData(OmakeDungeonBonusCaptureData data)
	{
		// Exact reverse of DataToTmp; a slot moved in one must move in the other.
		int i = 0;
		data.remainderTurn = mTmpLevels[i++];
		data.restNum = mTmpLevels[i++];
		data.firstHeal = mTmpLevels[i++];
		data.enemyMaxHp = mTmpLevels[i++];
		data.returnExp = mTmpLevels[i++];
		
		data.hp = mTmpLevels[i++];
		data.str = mTmpLevels[i++];
		data.vit = mTmpLevels[i++];
		data.intl = mTmpLevels[i++];
		data.agi = mTmpLevels[i++];
		data.dex = mTmpLevels[i++];
		data.luk = mTmpLevels[i++];
		
		data.fireRes = mTmpLevels[i++];
		data.waterRes = mTmpLevels[i++];
		data.thunderRes = mTmpLevels[i++];
		data.windRes = mTmpLevels[i++];
		data.earthRes = mTmpLevels[i++];
		data.lightRes = mTmpLevels[i++];
		data.darkRes = mTmpLevels[i++];
		data.poisonRes = mTmpLevels[i++];
		data.paralysisRes = mTmpLevels[i++];
		data.blindRes = mTmpLevels[i++];
		data.sleepRes = mTmpLevels[i++];
		data.panicRes = mTmpLevels[i++];
		data.silentRes = mTmpLevels[i++];
		data.deathRes = mTmpLevels[i++];
	}

	/// <summary>
	/// 強制終了.
	/// </summary>
	public void ForceFinish()
	{
		// The dialog is dismissed first, then the listener is told, just as on a normal close.
		Dismiss();
		OnFinishLevelUp();
	}
}

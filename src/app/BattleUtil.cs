/// <summary>
/// バトルユーティリティクラス.
/// </summary>
public static class BattleUtil
{
	public const int BATTLE_NOW_FLG_OFF = 0;
	public const int BATTLE_NOW_FLG_QUEST = 1;
	public const int BATTLE_NOW_FLG_SOUL_CATCH = 2;

	/// <summary>
	/// 宝箱リストのテキストを取得する.
	/// </summary>
	/// <returns>宝箱リストのテキスト取得します.</returns>
	/// <param name="bag">Bag.</param>
	public static string GetTreasureListText(TreasureBag bag)
	{
		// Defaults to the acquired-items heading rather than the sell heading.
		return GetTreasureListText(bag, false);
	}

	/// <summary>
	/// 宝箱リストのテキストを取得する.
	/// </summary>
	/// <returns>宝箱リストのテキスト取得します.</returns>
	/// <param name="bag">Bag.</param>
	/// <param name="isSell">売却時かどうか</param>
	public static string GetTreasureListText(TreasureBag bag, bool isSell)
	{
		System.Collections.Generic.List<Treasure> items = bag.GetItemList();
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		builder.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_GET_EXP_VAL));
		builder.Append(bag.GetExp());
		builder.Append(MyLib.Define.ENTER);

		MyLib.TextManager.KEY labelKey;

		if (isSell)
		{
			labelKey = MyLib.TextManager.KEY.LABEL_SELL_ITEM_LIST;
		}
		else
		{
			labelKey = MyLib.TextManager.KEY.LABEL_GET_ITEM;
		}

		builder.Append(MyLib.TextManager.Get(labelKey));
		// A null or empty item list puts the none label on the same line as the heading.
		if (items == null || items.Count < 1)
		{

			builder.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_NONE));
		}
		else
		{

			// Each item's name is resolved in two hops: the item master row for itemId gives
			// nameId, and the text master row for nameId gives the define key passed to
			// TextManager.
			MyDatabase myDatabase = MyDatabase.Instance;

			TextMasterTable textMasterTable = myDatabase.GetTextMasterTable();
			ItemMasterTable itemMasterTable = myDatabase.GetItemMasterTable();

			foreach (Treasure item in items)
			{

				// Every item starts on its own line with a space-hyphen-space prefix, then its
				// name, an optional level part, and a cross followed by its count.
				builder.Append(MyLib.Define.ENTER);
				builder.Append(MyLib.Define.SPACE).Append(MyLib.Define.HYPHEN).Append(MyLib.Define.SPACE);

				// アイテム名を追加する.
				builder.Append(MyLib.TextManager.Get(textMasterTable.SelectFromPrimaryKey(itemMasterTable.SelectFromPrimaryKey(item.itemId).nameId).define));

				// These four special item IDs show only name and count; every other item also gets
				// the level label and its level.
				if (item.itemId == MyLib.Define.DB_SPECIAL_ITEM_ID_CAMP_SET
				    || item.itemId == MyLib.Define.DB_SPECIAL_ITEM_ID_REFINE_STONE
				    || item.itemId == MyLib.Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD
				    || item.itemId == MyLib.Define.DB_SPECIAL_ITEM_ID_ELIZA)
				{

					// 特殊アイテムはLv非表示.
				}
				else
				{

					builder.Append(MyLib.Define.SPACE);

					// アイテムのLvを追加する.
					builder.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_LEVEL));
					builder.Append((int)item.level);
				}

				// アイテム数を追加する.
				builder.Append(MyLib.Define.SPACE);
				builder.Append(MyLib.Define._2BYTE_CROSS);
				builder.Append((int)item.num);
			}
		}

		return builder.ToString();
	}

	/// <summary>
	/// アイテムIDとアイテムレベルを取得する.
	/// </summary>
	/// <param name="itemRanks">アイテムランク.</param>
	/// <param name="itemLevels">アイテムLvも</param>
	/// <param name="itemKnowledgeLevel">アイテム知識のLv</param>
	/// <param name="rareFlg">レアフラグ</param>
	public static void GetItemIdAndLevels(System.Collections.Generic.List<int> itemRanks, System.Collections.Generic.List<int> itemLevels, int itemKnowledgeLevel, int rareFlg, out int itemId, out int itemLevel)
	{

		// Retries until one draw completes. Any exception from _GetItemIdAndLevels, including its
		// own throws for an empty rank or 50 rejected picks, is swallowed and the whole draw
		// starts over, rank included. The out values therefore always come from a single
		// successful attempt.
		while (true)
		{
			try
			{
				_GetItemIdAndLevels(itemRanks, itemLevels, itemKnowledgeLevel, rareFlg, out itemId, out itemLevel);
				break;
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Draws a rank from itemRanks, then picks a random item of that rank and rareFlg whose kind is
	/// not DB_OTHER_ITEM_KIND_FLG. It then draws that item's level from itemLevels, adds an
	/// optional knowledge bonus and clamps the result.
	/// </summary>
	private static void _GetItemIdAndLevels(System.Collections.Generic.List<int> itemRanks, System.Collections.Generic.List<int> itemLevels, int itemKnowledgeLevel, int rareFlg, out int itemId, out int itemLevel)
	{

		MyDatabase myDatabase = MyDatabase.Instance;

		MyLib.MyLottery<int> myLottery = new MyLib.MyLottery<int>();
		int itemRank = myLottery.RouletteReverse(itemRanks); // ランク抽選

		// アイテムのマスタリストを取得する.
		System.Collections.Generic.List<ItemMasterData> itemMasterList = myDatabase.GetItemMasterTable().SelectFromItemRank(itemRank, rareFlg);

		// An empty master list for the drawn rank throws, which makes the caller draw a new rank.
		if (0 < itemMasterList.Count)
		{
			int errorCnt = 0;

			while (true)
			{
				// ランダムでアイテム抽選
				ItemMasterData itemMasterData = itemMasterList[MyLib.MyRandom.Get(itemMasterList.Count)];

				if (itemMasterData.itemKindFlg != MyLib.Define.DB_OTHER_ITEM_KIND_FLG)
				{
					// アイテム抽選成功
					itemId = itemMasterData.id;
					break;
				}

				// Because of the pre-increment, the 50th rejected pick throws. Picks are drawn
				// with replacement, so a list holding only other-kind items always ends here.
				if (50 <= ++errorCnt)
				{
					// 50回アイテム抽選に失敗したら続行不能とみなす.
					throw new System.Exception("GetItemIdAndLevels cant select item. over errorCnt.");
				}
			}

			// アイテムレベル抽選
			itemLevel = myLottery.RouletteReverse(itemLevels);

			// The bonus applies only with a positive knowledge level and when MyRandom.Get()
			// returns below 80.
			if (0 < itemKnowledgeLevel && MyLib.MyRandom.Get() < 80)
			{
				// The list holds one extra 0 plus 0 through itemKnowledgeLevel, so level 2 gives
				// {0, 0, 1, 2}; the drawn entry is added to the level.
				System.Collections.Generic.List<int> knowledgeCoefList = new System.Collections.Generic.List<int>();
				knowledgeCoefList.Add(0);

				for (int i = 0; i <= itemKnowledgeLevel; i++)
				{
					knowledgeCoefList.Add(i);
				}

				int itemKnowledgeLevelBonus = myLottery.RouletteReverse(knowledgeCoefList);

				itemLevel += itemKnowledgeLevelBonus;

				// The level is capped at 10, so 8 plus a bonus of 3 becomes 10. It is then lowered
				// to the item's number of spec rows, so an item with 6 rows ends at 6.
				if (itemLevel > 10)
				{
					itemLevel = 10;
				}
			}

			// 最大値補正
			itemLevel = UnityEngine.Mathf.Min(myDatabase.GetItemSpecMasterTable().SelectFromItemId(itemId).Count, itemLevel);

		}
		else
		{

			// アイテムが抽選できなかったら続行不能とみなす.
			throw new System.Exception("GetItemIdAndLevels cant select item.");
		}
	}
}

// Stand-in for what the Unity scenes and prefabs hold where no rule can know it (DESIGN rule 5), one line per case.
using UnityEngine.StandIn;

public static class SceneTable
{
	public static void Configure()
	{
		Runner.ArrayLengths.Clear();
		Runner.ConcreteTypes.Clear();
		Runner.InactiveFields.Clear();
		Runner.ParentFields.Clear();
		Runner.TouchBlockers.Clear();
		Runner.FrontFields.Clear();

		// 全画面の画像で奥へのタッチを受け止めるもの (ダイアログのフェード)
		Runner.TouchBlockers.Add(typeof(AbstractDialogController));

		// ダイアログより手前に描く参照先 ("宣言している型.フィールド")
		Runner.FrontFields.Add("PvBattleController.mEnemyStatusPanel");	// 結果ダイアログの「敵のパーティ」はダイアログの上に開く

		// 配列の長さ ("宣言している型.フィールド" = コードが使う数)
		Runner.ArrayLengths["OmakeBonusPowerUpDialogController.mItems"] = 7;		// countNum = 7
		Runner.ArrayLengths["OmakeBonusPowerUpDialogController.mTabButtons"] = 4;	// tmpKeys の 4 つ
		Runner.ArrayLengths["ItemSpecWindowController.mERegists"] = 7;			// 属性レジスト 7 つ
		Runner.ArrayLengths["ItemSpecWindowController.mARegists"] = 7;			// 状態レジスト 7 つ
		Runner.ArrayLengths["EquipItemDialogController.mPartsList"] = 5;		// 装備欄 5 つ (StatusManagerBuildSet の武器・盾・頭・体・装飾品)

		// 抽象型のフィールドの実体、または参照先が持つコンポーネント ("型.フィールド" または抽象型の名前)
		Runner.ConcreteTypes["PartyBaseController.mImage"] = typeof(PartyCharacterAnimationController);
		Runner.ConcreteTypes["PlayerEnemyBaseController.mImage"] = typeof(PartyCharacterAnimationController);
		Runner.ConcreteTypes["EnemyBaseController.mImage"] = typeof(EnemyCharacterAnimationController);
		Runner.ConcreteTypes["EquipItemDialogController.mPartsList"] = typeof(EquipItemDialogPartsLabelController);

		// シーンで非表示になっている参照先 ("宣言している型.フィールド")
		Runner.InactiveFields.Add("QuestBattleController.mDropItemGuide");	// ドロップ時だけ表示
		Runner.InactiveFields.Add("PvBattleController.mDropItemGuide");
		Runner.InactiveFields.Add("OmakeBattleController.mDropItemGuide");
		Runner.InactiveFields.Add("MenuAdasPubCharaMakeController.mCharacteristicsPanel");	// 2 ページ目だけ表示

		// 別の参照先の子になっている参照先 ("宣言している型.フィールド" = 親のフィールド)
		Runner.ParentFields["QuestBattleController.mDropItemGuideText"] = "mDropItemGuide";
		Runner.ParentFields["OmakeBattleController.mDropItemGuideText"] = "mDropItemGuide";
		// キャラメイク: 3 ページ目 (キャラクターのみ) はその他パネルごと隠す、2 ページ目はステータスと装備の代わりに特性
		foreach (string f in new[] { "mStatusPanel", "mEquipmentPanel", "mCharacteristicsPanel", "mIcon", "mNameInputField", "mSexToggleButton", "mLevel", "mSp", "mRaceDropdown", "mJobDropdown", "mRaceDescButton", "mJobDescButton" }) Runner.ParentFields["MenuAdasPubCharaMakeController." + f] = "mOtherPanel";
		foreach (string f in new[] { "mHp", "mStr", "mVit", "mInt", "mAgi", "mDex", "mLuk", "mE1", "mE2", "mE3", "mE4", "mE5", "mE6", "mE7", "mA1", "mA2", "mA3", "mA4", "mA5", "mA6", "mA7" }) Runner.ParentFields["MenuAdasPubCharaMakeController." + f] = "mStatusPanel";
		foreach (string f in new[] { "mEquip1Icon", "mEquip2Icon", "mEquip3Icon", "mEquip4Icon", "mEquip5Icon", "mEquip1", "mEquip2", "mEquip3", "mEquip4", "mEquip5" }) Runner.ParentFields["MenuAdasPubCharaMakeController." + f] = "mEquipmentPanel";
		Runner.ParentFields["MenuAdasPubCharaMakeController.Characteristics"] = "mCharacteristicsPanel";
		// ステータス詳細: キャラメイクと同じ 3 ページ
		Runner.InactiveFields.Add("GlobalMenuStatusDetailController.mCharacteristicsPanel");
		foreach (string f in new[] { "mStatusPanel", "mEquipmentPanel", "mCharacteristicsPanel", "mIcon", "mPositionNum", "mName", "mSex", "mLevel", "mSp", "mRace", "mJob" }) Runner.ParentFields["GlobalMenuStatusDetailController." + f] = "mOtherPanel";
		foreach (string f in new[] { "mHp", "mStr", "mVit", "mInt", "mAgi", "mDex", "mLuk", "mE1", "mE2", "mE3", "mE4", "mE5", "mE6", "mE7", "mA1", "mA2", "mA3", "mA4", "mA5", "mA6", "mA7" }) Runner.ParentFields["GlobalMenuStatusDetailController." + f] = "mStatusPanel";
		foreach (string f in new[] { "mEquip1Icon", "mEquip2Icon", "mEquip3Icon", "mEquip4Icon", "mEquip5Icon", "mEquip1", "mEquip2", "mEquip3", "mEquip4", "mEquip5" }) Runner.ParentFields["GlobalMenuStatusDetailController." + f] = "mEquipmentPanel";
		Runner.ParentFields["GlobalMenuStatusDetailController.Characteristics"] = "mCharacteristicsPanel";
	}
}

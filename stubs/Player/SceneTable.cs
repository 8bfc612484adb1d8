// Stand-in for what the Unity scenes and prefabs hold where no rule can know it (DESIGN rule 5), one line per case.
using UnityEngine.StandIn;

public static class SceneTable
{
	public static void Configure()
	{
		Runner.ArrayLengths.Clear();
		Runner.ConcreteTypes.Clear();

		// 配列の長さ ("宣言している型.フィールド" = コードが使う数)
		Runner.ArrayLengths["OmakeBonusPowerUpDialogController.mItems"] = 7;		// countNum = 7
		Runner.ArrayLengths["OmakeBonusPowerUpDialogController.mTabButtons"] = 4;	// tmpKeys の 4 つ
		Runner.ArrayLengths["ItemSpecWindowController.mERegists"] = 7;			// 属性レジスト 7 つ
		Runner.ArrayLengths["ItemSpecWindowController.mARegists"] = 7;			// 状態レジスト 7 つ

		// 抽象型のフィールドの実体、または参照先が持つコンポーネント ("型.フィールド" または抽象型の名前)
		Runner.ConcreteTypes["PartyBaseController.mImage"] = typeof(PartyCharacterAnimationController);
		Runner.ConcreteTypes["PlayerEnemyBaseController.mImage"] = typeof(PartyCharacterAnimationController);
		Runner.ConcreteTypes["EnemyBaseController.mImage"] = typeof(EnemyCharacterAnimationController);
	}
}

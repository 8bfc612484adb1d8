/*
 * Checks the quest's rules one call at a time: item draws and drop rate, the chance the party
 * moves first, physical and magic damage, hit and heal, buff turn counts, members lost or revived
 * at retreat, and which rest events members get. Rules kept in non-public methods are reached by
 * reflection through Call, and private team fields are read by name, so renaming them breaks these
 * tests only when they run. Random rules are sampled hundreds or thousands of times and checked
 * against ranges wide enough for the spread. Scene-level tests start a fresh player each time and
 * deploy their own members.
 */
using System.Reflection;
using MyLib;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests;

/// <summary>The rules the quest rests on: drops, first move, damage and hit, buffs, losing and reviving members, rest events.</summary>
public class QuestRulesTests
{
	/// <summary>
	/// Deploys no one, so each test adds the party it needs.
	/// </summary>
	static string StartInTown()
	{
		string dir = GameHarness.StartPastOpening();
		return dir;
	}

	/// <summary>The battle scene of a dungeon, loaded as the dungeon list loads it.</summary>
	static QuestBattleController EnterBattle(int dungeonId)
	{
		// The static id must be set before loading, because the battle scene reads it to pick the
		// dungeon.
		QuestBattleController.sSelectedDungeonId = dungeonId;
		LoadSceneManager.LoadScene(Define.SCENE_QUEST_BATTLE);
		GameHarness.RunUntilScene(Define.SCENE_QUEST_BATTLE);
		Runner.RunFrame();
		Runner.RunFrame();
		// Returns the live controller so its private fields and methods can be reached.
		return UnityEngine.Object.FindObjectOfType<QuestBattleController>();
	}

	static object Call(object target, string method, params object[] args)
	{
		// An overloaded name makes GetMethod throw AmbiguousMatchException. A missing name leaves
		// m null, so the Invoke line throws.
		var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		// Invoke copies out and ref results back into args, which the Physics helper reads.
		return m.Invoke(target, args);
	}

	[Fact]
	public void ItemDrawKeepsRanksLevelsAndKinds()
	{
		StartInTown();
		var items = MyDatabase.Instance.GetItemMasterTable();
		var specs = MyDatabase.Instance.GetItemSpecMasterTable();
		var ranks = new HashSet<int>();
		int maxLevel = 0;
		for (int i = 0; i < 300; i++) {
			int id, level;
			BattleUtil.GetItemIdAndLevels(new List<int> { 1, 2 }, new List<int> { 1, 2 }, 0, 0, out id, out level);
			var item = items.SelectFromPrimaryKey(id);
			Assert.InRange(item.rank, 1, 2);
			Assert.NotEqual(Define.DB_OTHER_ITEM_KIND_FLG, item.itemKindFlg);
			Assert.False(item.rareFlg);
			// The level is capped by both the largest listed level, 2, and the item's spec count.
			Assert.InRange(level, 1, Math.Min(2, specs.SelectFromItemId(id).Count));
			ranks.Add(item.rank);
		}
		// 300 draws must hit both ranks, not just one.
		Assert.Equal(2, ranks.Count);

		// アイテム知識があるとレベルが上がることがある (上限 10 とスペック数)
		for (int i = 0; i < 300; i++) {
			int id, level;
			BattleUtil.GetItemIdAndLevels(new List<int> { 1 }, new List<int> { 1 }, 3, 1, out id, out level);
			Assert.InRange(level, 1, Math.Min(10, specs.SelectFromItemId(id).Count));
			maxLevel = Math.Max(maxLevel, level);
		}
		// A level above 1 must appear at least once in 300 draws with these arguments.
		Assert.True(maxLevel > 1);
	}

	[Fact]
	public void DropRollFollowsDungeonRate()
	{
		// StartInTown runs again for each rate, so the 100 and 0 cases don't share a save.
		foreach (int rate in new[] { 100, 0 }) {
			StartInTown();
			for (int i = 1; i <= 5; i++) {
				QuestTests.AddMember("Member" + i, 30, i);
			}
			var dungeons = MyDatabase.Instance.GetDungeonMasterTable();
			var dungeon = dungeons.SelectFromPrimaryKey(1);
			dungeon.dropItemRate = rate;
			dungeons.Update(dungeon);

			// 1 階を勝ったら撤退: 宝は落ちた分だけ
			EnterBattle(1);
			GameHarness.Tap(TextManager.Get(TextManager.KEY.LABEL_RETREAT));
			QuestTests.RunUntilText(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TREASURE_LIST));
			// Exactly one item at rate 100 shows one won floor drops at most one item.
			Assert.Equal(rate == 100 ? 1 : 0, MyDatabase.Instance.GetItemCaptureTable().SelectAll().Count);
			// failedNum 1 shows a retreat counts as a failure.
			Assert.Equal(1, MyDatabase.Instance.GetDungeonCaptureTable().SelectFromPrimaryKey(1).failedNum);
		}
	}

	[Fact]
	public void FirstMoveChanceFromAgility()
	{
		StartInTown();
		for (int i = 1; i <= 5; i++) {
			QuestTests.AddMember("Member" + i, 1, i);
		}
		var battle = EnterBattle(1);
		// Reads the private team fields by name, so a rename shows up only when the test runs.
		var field = typeof(QuestBattleController).GetField("mPartyTeam", BindingFlags.Instance | BindingFlags.NonPublic);
		var party = (TeamManager)field.GetValue(battle);
		var enemy = (TeamManager)typeof(QuestBattleController).GetField("mEnemyTeam", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(battle);
		float pAgi = party.GetFirstMoveCaractersAgi();
		float eAgi = enemy.GetFirstMoveCaractersAgi();
		// Takes 75 scaled by half the party's relative agility lead, rounds up, and caps at 95.
		// For example, pAgi 12 and eAgi 10 give 75 × 1.1 = 82.5, which rounds to 83.
		int per = Math.Min(95, (int)Math.Ceiling(75f * (1 + (pAgi - eAgi) / eAgi / 2f)));

		int first = 0;
		for (int i = 0; i < 3000; i++) {
			if ((bool)Call(battle, "IsPartyFirst")) {
				first++;
			}
		}
		// first / 30 is the percentage out of 3000 calls, allowed 4 points either side.
		Assert.InRange(first / 30f, per - 4f, per + 4f);
	}

	[Fact]
	public void DamageAndHitRules()
	{
		StartInTown();
		var sm = new StatusManager();
		int Physics(Status my, Status actor, BattleDamageMasterData d, bool critical, out bool avoid)
		{
			// After Invoke, args[4] is read back as the avoid flag. The other trailing slots go in
			// as false and 0.
			var args = new object[] { my, actor, d, critical, false, false, 0 };
			int damage = (int)Call(sm, "CalcPhysicsDamage", args);
			avoid = (bool)args[4];
			return damage;
		}
		int Magic(Status my, Status actor, BattleDamageMasterData d, bool critical)
		{
			return (int)Call(sm, "CalcMagicDamage", new object[] { my, actor, d, critical, false, false, 0 });
		}
		// Worked physics: 100 − 40/2 = 80, and 80 × 0.8 = 64 at the low end. On a critical,
		// defense is dropped, so 100 to 101 gives 80 to 122. Worked magic: 100 − (16 + 40)/2 = 72
		// gives 58 to 88, and on a critical 100 − 56/3 gives 66 to 99. Heal: 100 × 0.5 × 0.8 to
		// 1.2, plus 10, gives 50 to 70.
		var target = new Status { vit = 40, intl = 50, agi = 10 };
		var attacker = new Status { str = 100, intl = 100, dex = 10 };
		var sure = new BattleDamageMasterData { damageRate = 100, addHitRate = 1000 };
		bool avoid;
		for (int i = 0; i < 200; i++) {
			// 物理: (str - vit/2 + 0..1) × ばらつき ±20%、会心は防御無視
			Assert.InRange(Physics(target, attacker, sure, false, out avoid), 64, 98);
			Assert.InRange(Physics(target, attacker, sure, true, out avoid), 80, 122);
			// 魔法: (intl - (vit×0.4 + intl×0.8)/2)、会心は /3
			Assert.InRange(Magic(target, attacker, sure, false), 58, 88);
			Assert.InRange(Magic(target, attacker, sure, true), 66, 99);
			// 回復: intl × 倍率 × ばらつき + 固定
			Assert.InRange((int)Call(sm, "CalcHealPoint", attacker, new BattleDamageMasterData { damageRate = 50, fixDamage = 10 }), 50, 70);
		}
		// 固定ダメージは倍率 0 でも乗る、属性を 100% 防ぐと空振り、弱点は 2 倍
		Assert.Equal(30, Physics(target, attacker, new BattleDamageMasterData { damageRate = 0, fixDamage = 30, addHitRate = 1000 }, false, out avoid));
		// Here elementsId 1 is checked against fireRes. At 100, the hit does 0 and counts as
		// avoided.
		Assert.Equal(0, Physics(new Status { fireRes = 100, agi = 10 }, attacker, new BattleDamageMasterData { damageRate = 100, elementsId = 1, addHitRate = 1000 }, false, out avoid));
		Assert.True(avoid);
		// Resistance −100 doubles the critical range of 80 to 121, giving 160 to 242.
		Assert.InRange(Physics(new Status { fireRes = -100, agi = 10 }, attacker, new BattleDamageMasterData { damageRate = 100, elementsId = 1, addHitRate = 1000 }, true, out avoid), 160, 242);

		// 命中: 基本 90%、命中率追加で必中 / 必ず外れる (会心なら外れない)
		Assert.Equal(0, Physics(target, attacker, new BattleDamageMasterData { damageRate = 100, addHitRate = -1000 }, false, out avoid));
		Assert.True(avoid);
		Assert.True(Physics(target, attacker, new BattleDamageMasterData { damageRate = 100, addHitRate = -1000 }, true, out avoid) > 0);
		int hits = 0;
		for (int i = 0; i < 3000; i++) {
			if ((bool)Call(sm, "JudgePhysicsHit", target, attacker, new BattleDamageMasterData())) {
				hits++;
			}
		}
		// With no extra hit rate, about 90 of 100 hits land, allowed 4 points either side.
		Assert.InRange(hits / 30f, 86f, 94f);
	}

	[Fact]
	public void BuffsExpireByTurns()
	{
		// The fourth argument is the turn count. CountUp returns true only on the call where the
		// buff runs out.
		var twoTurns = new Buff(1, 2, true, 2);
		Assert.False(twoTurns.CountUp());
		Assert.True(twoTurns.CountUp());

		// 中断から戻したバフは経過ターンの続きから
		Assert.True(new Buff(1, 2, true, 3, 2).CountUp());

		// 永続 (-1) と 1 ターン限り (-2) は数えない
		var forever = new Buff(1, 2, true, -1);
		var oneTurn = new Buff(1, 2, true, -2);
		for (int i = 0; i < 10; i++) {
			Assert.False(forever.CountUp());
			Assert.False(oneTurn.CountUp());
		}
	}

	[Fact]
	public void LostAndRevivedMembersAtRetreat()
	{
		// 失われうるダンジョン (101): SP 0 は失われ、死者は死んだまま、残りは番号を詰める
		StartInTown();
		// Members take positions 1 to 5. Zero has no soul points, and Fallen starts dead with 5.
		QuestTests.AddMember("Strong1", 30, 1);
		QuestTests.AddMember("Zero", 30, 2, soulPoint: 0);
		QuestTests.AddMember("Strong2", 30, 3);
		QuestTests.AddMember("Fallen", 30, 4, soulPoint: 5, dead: true);
		QuestTests.AddMember("Strong3", 30, 5);
		EnterBattle(101);
		GameHarness.Tap(TextManager.Get(TextManager.KEY.LABEL_RETREAT));
		// In dungeon 101 the lost-member list comes before the treasure list.
		QuestTests.RunUntilText(TextManager.Get(TextManager.KEY.DIALOG_TITLE_LOST_MEMBER_LIST));
		Assert.Contains("Zero", Runner.Screen());
		var party = MyDatabase.Instance.GetPartyCaptureTable().SelectAll();
		// Zero's row is gone and the other ids close up to 1 to 4 with no gap.
		Assert.Equal(new[] { 1, 2, 3, 4 }, party.Select(p => p.id).OrderBy(i => i));
		Assert.DoesNotContain(party, p => p.name == "Zero");
		Assert.True(party.Single(p => p.name == "Fallen").deadFlg);
		GameHarness.Tap(TextManager.Get(TextManager.KEY.LABEL_OK));
		QuestTests.RunUntilText(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TREASURE_LIST));

		// 初心者ダンジョン: 死者は生き返り、SP 0 でも失われない
		StartInTown();
		for (int i = 1; i <= 3; i++) {
			QuestTests.AddMember("Strong" + i, 30, i);
		}
		QuestTests.AddMember("Zero", 30, 4, soulPoint: 0);
		QuestTests.AddMember("Fallen", 30, 5, soulPoint: 5, dead: true);
		EnterBattle(1);
		GameHarness.Tap(TextManager.Get(TextManager.KEY.LABEL_RETREAT));
		QuestTests.RunUntilText(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TREASURE_LIST));
		party = MyDatabase.Instance.GetPartyCaptureTable().SelectAll();
		// All five rows remain, Zero included, and none is dead.
		Assert.Equal(5, party.Count);
		Assert.DoesNotContain(party, p => p.deadFlg);
	}

	[Fact]
	public void DefeatCostsSoulAndLosesMember()
	{
		// 弱い一人で 101 に挑み全滅: 死で SP -1、全滅で SP 0 → 撤退時に失われる、失敗数が増える
		StartInTown();
		QuestTests.AddMember("Weak", 1, 1, soulPoint: 3);
		EnterBattle(101);
		// No retreat tap is needed, because the loss alone leads to the lost-member list.
		QuestTests.RunUntilText(TextManager.Get(TextManager.KEY.DIALOG_TITLE_LOST_MEMBER_LIST));
		Assert.Contains("Weak", Runner.Screen());
		Assert.Empty(MyDatabase.Instance.GetPartyCaptureTable().SelectAll());
		Assert.Equal(1, MyDatabase.Instance.GetDungeonCaptureTable().SelectFromPrimaryKey(101).failedNum);
		// The loss also empties the item table.
		Assert.Empty(MyDatabase.Instance.GetItemCaptureTable().SelectAll());
	}

	[Fact]
	public void RestEventChoiceByDungeonAndLife()
	{
		// 初心者ダンジョン: 生きている者は「通常」か「名案」だけ、死者は蘇生 (スキルなしなら失敗)、襲撃はない
		StartInTown();
		for (int i = 1; i <= 4; i++) {
			QuestTests.AddMember("Member" + i, 30, i);
		}
		QuestTests.AddMember("Fallen", 30, 5);
		EnterBattle(1);
		GameHarness.Tap(TextManager.Get(TextManager.KEY.LABEL_REST));
		// The loop waits for the quest flag, which is set once the battle has saved its state for
		// the rest. The edits below must land after that save and before the rest scene reads it.
		for (int i = 0; i < 600 && UserData.BattleNowFlg != BattleUtil.BATTLE_NOW_FLG_QUEST; i++) {
			Runner.RunFrame();
		}
		// 5 人目はこの階で倒れていた (戦闘が保存した状態を書き換える)
		var statuses = MyDatabase.Instance.GetBattleStatusCaptureTable();
		var fallen = statuses.SelectAll().Single(d => d.side == 0 && d.id == 5);
		fallen.realHp = 0;
		statuses.Update(fallen);
		// The party row is marked dead too, so it agrees with the battle capture's HP 0.
		var member = MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(5);
		member.deadFlg = true;
		MyDatabase.Instance.GetPartyCaptureTable().Update(member);
		GameHarness.RunUntilScene(Define.SCENE_QUEST_BATTLE_REST);
		Runner.RunFrame();
		QuestTests.RunUntilText(TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_44), 60f);
		string screen = Runner.Screen();
		for (int i = 1; i <= 4; i++) {
			// Each log line is the member name, a full-width colon, then the event's message.
			Assert.True(screen.Contains("Member" + i + "：" + TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_1))
				|| screen.Contains("Member" + i + "：" + TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_5)), screen);
		}
		Assert.True(screen.Contains("Fallen：" + TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_46)), screen);
		Assert.Contains(TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_44), screen);
		// The revive fails without the skill, so member 5 stays dead after the rest.
		Assert.True(MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(5).deadFlg);
	}
}

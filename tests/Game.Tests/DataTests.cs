using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests;

public class DataTests
{
	// Install on the first start, then a version change: the master is copied anew and the player's rows carried over.
	[Fact]
	public void UpgradeKeepsThePartyAndItsItems()
	{
		string data = GameHarness.NewFolder();
		GameHarness.StartGame(data);
		// A fresh install already stands at version 2, so setting 1 below is what makes the next
		// start upgrade.
		Assert.Equal(2, UserData.DatabaseVersion);
		var db = MyDatabase.Instance;
		db.GetPartyCaptureTable().Update(new PartyCaptureData { id = 1, name = "Ann", raceId = 1, jobId = 1, level = 7, soulPoint = 3, positionId = 1, activeSkillIds = "1.1.1" });
		db.GetItemCaptureTable().Update(new ItemCaptureData { id = 1, itemId = 3, level = 2, num = 1, equipmentId = 1, equipmentPartsId = 1, enchantIds = "0.0", enchantLevels = "0.0" });
		db.GetDungeonCaptureTable().Update(new DungeonCaptureData { id = 2, releaseFlg = true, clearNum = 1 });
		UserData.OpeningFlg = false;
		UserData.DatabaseVersion = 1;
		UserData.Save();

		GameHarness.StartGame(data);
		Assert.Equal("MenuMain", Runner.CurrentSceneName);
		Assert.Equal(2, UserData.DatabaseVersion);
		Assert.False(UserData.IsUpdatingDatabase);
		db = MyDatabase.Instance;
		var member = db.GetPartyCaptureTable().SelectFromPrimaryKey(1);
		Assert.Equal("Ann", member.name);
		Assert.Equal(7, member.level);
		// Single proves the merge left exactly the one row written above.
		var item = Assert.Single(db.GetItemCaptureTable().SelectAll());
		Assert.Equal(3, item.itemId);
		Assert.Equal(1, item.equipmentId);
		Assert.True(db.GetDungeonCaptureTable().SelectFromPrimaryKey(2).releaseFlg);
		Assert.True(File.Exists(MyDatabase.GetBackupDbFilePath()));
		Assert.Empty(Runner.Errors);
	}

	// An upgrade cut off half way resumes from the backup at the next start.
	[Fact]
	public void InterruptedUpgradeResumes()
	{
		string data = GameHarness.NewFolder();
		GameHarness.StartGame(data);
		MyDatabase.Instance.GetPartyCaptureTable().Update(new PartyCaptureData { id = 1, name = "Bo", raceId = 1, jobId = 1, level = 3, soulPoint = 3, positionId = 1, activeSkillIds = "1.1.1" });
		// The backup is taken while Bo is still in the table, so only it can bring him back.
		File.Copy(MyDatabase.GetDbFilePath(), MyDatabase.GetBackupDbFilePath(), true);
		// the new master was copied in, then the app died before the merge
		MyDatabase.Instance.GetPartyCaptureTable().DeleteAll();
		UserData.OpeningFlg = false;
		// With this flag set and the live table empty, the next start must take Bo from the
		// backup.
		UserData.IsUpdatingDatabase = true;
		UserData.Save();

		GameHarness.StartGame(data);
		Assert.Equal("MenuMain", Runner.CurrentSceneName);
		Assert.False(UserData.IsUpdatingDatabase);
		Assert.Equal("Bo", MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(1).name);
	}

	static SqliteDatabase Master(string dir, string name)
	{
		// Each name gives its own file in dir, so the old and each new database keep separate
		// rows.
		return new SqliteDatabase("gamedata.db", Path.Combine(dir, name), true);
	}

	// The merge rules the capture tables hold.
	[Fact]
	public void CaptureTablesMergeByTheirOwnRules()
	{
		string dir = GameHarness.NewFolder();
		Runner.PersistentDataPath = dir;
		var oldDb = Master(dir, "old.db");
		new ItemCaptureTable(ref oldDb).Update(new ItemCaptureData { id = 1, itemId = 3, level = 1, num = 3, lockFlg = true, enchantIds = "2", enchantLevels = "1" });
		new ItemCaptureTable(ref oldDb).Update(new ItemCaptureData { id = 2, itemId = 1202, level = 1, num = 5 });
		new DungeonCaptureTable(ref oldDb).Update(new DungeonCaptureData { id = 2, releaseFlg = true, clearNum = 4 });
		// Dungeon 3 keeps its defaults, so it counts as untouched and the new master's released
		// flag survives.
		new DungeonCaptureTable(ref oldDb).Update(new DungeonCaptureData { id = 3 });
		new EnemyCaptureTable(ref oldDb).Update(new EnemyCaptureData { id = 1, releaseLevel = 2 });
		// releaseLevel -1 is the not-met case, so the new master's level 5 must win.
		new EnemyCaptureTable(ref oldDb).Update(new EnemyCaptureData { id = 2, releaseLevel = -1 });

		// from version 1 stacked equipment is split into one row each; other items stay stacked
		var fromV1 = Master(dir, "v1.db");
		var items = new ItemCaptureTable(ref fromV1);
		items.MargeData(1, 2, ref oldDb);
		var rows = items.SelectAll();
		// Item 3's stack of 3 becomes three rows of 1, plus the 1202 stack of 5: 4 rows.
		Assert.Equal(4, rows.Count);
		// The split rows come out unlocked although the old row was locked.
		Assert.Equal(3, rows.FindAll(r => r.itemId == 3 && r.num == 1 && !r.lockFlg).Count);
		Assert.Equal(5, rows.Find(r => r.itemId == 1202).num);
		// from a later version the rows come over as they are
		var fromV2 = Master(dir, "v2.db");
		items = new ItemCaptureTable(ref fromV2);
		// The same oldDb serves again, and item 3 still comes over as one row of 3.
		items.MargeData(2, 3, ref oldDb);
		Assert.Equal(3, items.SelectAll().Find(r => r.itemId == 3).num);

		// only touched dungeons and met enemies are carried; the new master keeps the rest
		var newDb = Master(dir, "new.db");
		var dungeons = new DungeonCaptureTable(ref newDb);
		dungeons.Update(new DungeonCaptureData { id = 3, releaseFlg = true });
		dungeons.MargeData(2, 3, ref oldDb);
		Assert.Equal(4, dungeons.SelectFromPrimaryKey(2).clearNum);
		Assert.True(dungeons.SelectFromPrimaryKey(3).releaseFlg);
		var enemies = new EnemyCaptureTable(ref newDb);
		enemies.Update(new EnemyCaptureData { id = 2, releaseLevel = 5 });
		enemies.MargeData(2, 3, ref oldDb);
		Assert.Equal(2, enemies.SelectFromPrimaryKey(1).releaseLevel);
		Assert.Equal(5, enemies.SelectFromPrimaryKey(2).releaseLevel);
	}
}

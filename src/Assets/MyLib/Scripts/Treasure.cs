/*
 * Collects battle rewards: TreasureBag adds up experience and keeps one Treasure entry per itemId
 * and level pair, with num counting repeats. All values are held as ObscuredInt.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Log = MyLib.Log;

public class Treasure {
    public ObscuredInt itemId, level, num;

    public Treasure(int itemId, int level) {
        this.itemId = itemId;
        this.level = level;
        this.num = 1;
    }

    public void DebugPrint() {
        Log.I("Treasure : "
        + "itemId=" + this.itemId + ", "
        + "level=" + this.level + ", "
        + "num=" + this.num);
    }
}

public class TreasureBag {
    private ObscuredInt mTotalExp;
    private List<Treasure> mTreasureList = new List<Treasure>();

    public void AddExp(int exp) {
        mTotalExp += exp;
    }

    public int GetExp() {
        return mTotalExp;
    }

    public void ClearExp() {
        mTotalExp = 0;
    }


    /// <summary>
    /// Searches the list linearly for the same itemId and level. A match raises num by one;
    /// otherwise a new entry starts at num 1. Adding (5,2) twice gives one entry with num 2, and
    /// then adding (5,3) makes a second entry.
    /// </summary>
    public void AddItem(int itemId, int level) {
        bool isExist = false;
        foreach (Treasure treasure in mTreasureList) {
            if (itemId == (int)treasure.itemId && level == (int)treasure.level) {
                treasure.num += 1;
                isExist = true;
                break;
            }
        }
        if (!isExist) {
            mTreasureList.Add(new Treasure(itemId, level));
        }
    }

    /// <summary>
    /// Returns the bag's own list, so changes the caller makes show up in the bag.
    /// </summary>
    public List<Treasure> GetItemList() {
        return this.mTreasureList;
    }

    public void ClearItemList() {
        mTreasureList.Clear();
    }

    public void DebugPrint() {
        Log.I("Exp : " + this.mTotalExp);
        foreach(Treasure treasure in mTreasureList) {
            treasure.DebugPrint();
        }
    }
}

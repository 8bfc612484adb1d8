/*
 * Holds a player's name, PVID and one build set per party member for player-versus data. LoadData
 * appends rows ordered by position id to mBuildSet and returns the same instance, so calling it
 * again adds duplicate entries.
 */
using System;
using MyLib;
using System.Collections.Generic;


[Serializable]
public class PvDataStruct
{
  public static readonly int VERSION = 4;
  // 挑戦者名
  public String mName;
  // PVID
  public String mPvId;
  // ステータス情報
  public List<StatusManagerBuildSet> mBuildSet = new List<StatusManagerBuildSet>();

  public PvDataStruct LoadData()
  {
    mName = UserData.UserName;
    mPvId = UserData.PvId;
    var db = MyDatabase.Instance;
    var partyCaptureTable = db.GetPartyCaptureTable();
    List<PartyCaptureData> partyCaptureList = partyCaptureTable.SelectAllOrderByPositionId();
    foreach (PartyCaptureData party in partyCaptureList)
    {

      StatusManagerBuildSet build = new StatusManagerBuildSet(party, 1);
      mBuildSet.Add(build);
    }

    return this;
  }

}

/*
 * Counts the party members whose race differs from the race of the one met.
 */
using System.Collections.Generic;

//-----------------------------------
// ヘイト（出会った相手の種族がパーティに抱く敵意）
//-----------------------------------
public static class Hate
{
    /// <summary>
    /// ヘイトポイントを取得する
    /// 出会った相手の種族と違う種族のメンバー1人につき1ポイント
    /// </summary>
    /// <param name="raceId">出会った相手の種族ID</param>
    /// <param name="raceIdList">パーティメンバーの種族IDリスト</param>
    public static int GetPoint(int raceId, List<int> raceIdList)
    {
        int point = 0;
        foreach (int partyRaceId in raceIdList)
        {
            // Each differing member counts once, duplicates included. For example, raceId 2 with
            // [2, 3, 3] gives 2, and an empty list gives 0.
            if (partyRaceId != raceId)
            {
                point++;
            }
        }
        return point;
    }
}

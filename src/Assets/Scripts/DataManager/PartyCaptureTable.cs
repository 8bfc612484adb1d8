/// <summary>
/// Holds one party member's row as plain fields: numeric ids, level, points, a dead flag and two
/// text fields that start empty, not null. DebugPrint writes every field to the Unity log on one
/// line.
/// </summary>
public class PartyCaptureData : AbstractData {
    public int id;
    public string name = string.Empty;
    public int sexId;
    public int raceId;
    public int jobId;
    public int level;
    public int soulPoint;
    public int positionId;
    public bool deadFlg;
    public string activeSkillIds = string.Empty;

    public void DebugPrint() {
        UnityEngine.Debug.Log("PartyCaptureData " + "id=" + id + ", " + "name=" + name + ", " + "sexId=" + sexId + ", "
        + "raceId=" + raceId + ", " + "jobId=" + jobId + ", " + "level=" + level + ", " + "soulPoint=" + soulPoint + ", "
        + "positionId=" + positionId + ", " + "deadFlg=" + (deadFlg ? "true" : "false") + ", " + "activeSkillIds=" +
        activeSkillIds);
    }
}

/*
 * Snapshots a StatusManager's position id and active skill lists for editing; Reflection writes
 * the current lists back to that same manager through UpdateActiveSkillIdAndLevel.
 */
using System.Collections.Generic;

/**
 * スキル変更中の一時的なアクティブスキル情報
 */
public class TmpActiveSkillsInfo
{
  public int mNowPositionId;
  public List<int> mSkillIdList;
  public List<int> mSkillLevelList;
  private StatusManager mRefer;

  public TmpActiveSkillsInfo(StatusManager refer)
  {
    mNowPositionId = refer.GetNowPositionId();
    mSkillIdList = refer.GetActiveSkillIdList();
    mSkillLevelList = refer.GetActiveSkillLevelList();
    mRefer = refer;
  }

  // 変更内容を元のステータスに反映する
  public void Reflection()
  {
    mRefer.UpdateActiveSkillIdAndLevel(mSkillIdList, mSkillLevelList);
  }
}

/// <summary>
/// スキルの対象（SkillSpecMasterのtargetId）
/// 1～8は相手側、102はどちらか、201～204は味方側（Referee）
/// </summary>
public enum TargetId {
	/// <summary>
	/// Every value here has a case in SkillSpecUtil.GetTargetText, which turns it into its display
	/// label.
	/// </summary>
	SINGLE_FORWARD = 1,
	SINGLE_BACK = 2,
	SINGLE_FORWARD_OROCHI = 3,
	SINGLE_NOT_FORWARD = 4,
	SINGLE_NOT_SUIKEN = 5,
	CROSS = 6,
	FORWARD = 7,
	BACK = 8,
	SINGLE_3_OR_6 = 102,
	SINGLE_LOWEST_HP = 201,
	SINGLE_REVIVAL = 202,
	SELF = 203,
	BUFF_FOWARD = 204,
}

/// <summary>
/// Reads the SpecialSkillMaster table, whose rows tie a race and a job to skill id lists; the
/// passive list is searched as ids separated by dots. SelectAllFromRaceIdAndJobId and
/// SelectFromPassiveSkillId each build a SELECT *, run it on mDb and turn each returned row into a
/// data object through PutData. Update and MargeData do nothing, so this class only reads.
/// </summary>
public class SpecialSkillMasterTable : AbstractDbTable<SpecialSkillMasterData>
{
	public SpecialSkillMasterTable( ref SqliteDatabase db ) : base( ref db )
	{

	}

	// Columns name
	private static readonly string COL_RACEID = "raceId";
	private static readonly string COL_JOBID = "jobId";
	private static readonly string COL_ACTIVESKILLIDS = "activeSkillIds";
	private static readonly string COL_PASSIVESKILIDS = "passiveSkilIds";

	protected override string TableName
	{
		get { return "SpecialSkillMaster"; }
	}

	// 新DBのバージョン値に合わせてマスタを更新
	public override void MargeData( int oldDbVersion,
									int newDbVersion,
									ref SqliteDatabase oldDb )
	{
		// 新しいマスタのみなので、空を作成しておくだけ
	}

	/// <summary>
	/// Selects all from race identifier and job identifier.
	/// </summary>
	/// <returns>The all from race identifier and job identifier.</returns>
	/// <param name="raceId">Race identifier.</param>
	/// <param name="jobId">Job identifier.</param>
	public System.Collections.Generic.List<SpecialSkillMasterData> SelectAllFromRaceIdAndJobId( int raceId, int jobId )
	{
		System.Collections.Generic.List<SpecialSkillMasterData> list =  new System.Collections.Generic.List<SpecialSkillMasterData>();

		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		builder.Append("SELECT * FROM ");
		builder.Append(TableName);
		builder.Append(" WHERE ");
		builder.Append(COL_RACEID);
		builder.Append("=");
		builder.Append(raceId);
		// Race must match exactly, while rows with jobId 0 match any job. For race 2 and job 5,
		// both (2,0) and (2,5) rows come back, in no order the query fixes.
		builder.Append(" AND (");
		builder.Append(COL_JOBID);
		builder.Append("=");
		builder.Append(0);
		builder.Append(" OR ");
		builder.Append(COL_JOBID);
		builder.Append("=");
		builder.Append(jobId);
		builder.Append(");");


		// SQL実行
		DataTable dt = mDb.ExecuteQuery( builder.ToString() );

		// DataRow -> データ構造に置き換える
		foreach(DataRow row in dt.Rows)
		{
			// An empty result gives an empty list, not null.
			list.Add( PutData(row) );
		}

		return list;
	}

	/// <summary>
	/// Writes are ignored, so nothing passed to Update reaches the database.
	/// </summary>
	public override void Update( SpecialSkillMasterData data )
	{
		// 新しいマスタのみなので、空を作成しておくだけ
	}

	protected override SpecialSkillMasterData PutData( DataRow row )
	{
		SpecialSkillMasterData data = new SpecialSkillMasterData();

		data.raceId = GetIntValue( row, "raceId" );
		data.jobId = GetIntValue( row, "jobId" );
		data.activeSkillIds = GetStringValue( row, "activeSkillIds" );
		data.passiveSkilIds = GetStringValue( row, "passiveSkilIds" );

		return data;
	}

	/// <summary>
	/// パッシブスキルIDが所属している種族のデータ取得
	/// </summary>
	/// <returns>The from passive skill identifier.</returns>
	/// <param name="skillId">Passive identifier.</param>
	public System.Collections.Generic.List<SpecialSkillMasterData> SelectFromPassiveSkillId( int skillId )
	{
		System.Collections.Generic.List<SpecialSkillMasterData> list =  new System.Collections.Generic.List<SpecialSkillMasterData>();

		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		
		// 文字列比較だから先頭とか末尾用の4パターン用意してOR結合したクエリ発行する
		builder.Append("SELECT * FROM ");
		builder.Append(TableName);
		builder.Append(" WHERE ");
		// The four LIKE patterns cover the id as the whole list, as the first entry, as the last
		// entry and as a middle entry; for skill 5 they are '5', '5.%', '%.5' and '%.5.%'.
		builder.Append(COL_PASSIVESKILIDS);
		builder.Append(" LIKE ");
		builder.Append("'");
		builder.Append(skillId);
		builder.Append("'");
		builder.Append(" OR ");
		
		builder.Append(COL_PASSIVESKILIDS);
		builder.Append(" LIKE ");
		builder.Append("'");
		builder.Append(skillId);
		// Requiring the dot after the id keeps skill 5 from matching a list that starts with 55.
		builder.Append(".%'");
		builder.Append(" OR ");
		
		builder.Append(COL_PASSIVESKILIDS);
		builder.Append(" LIKE ");
		// The leading dot likewise keeps skill 5 from matching a list that ends in 15.
		builder.Append("'%.");
		builder.Append(skillId);
		builder.Append("'");
		builder.Append(" OR ");
		
		builder.Append(COL_PASSIVESKILIDS);
		builder.Append(" LIKE ");
		builder.Append("'%.");
		builder.Append(skillId);
		builder.Append(".%'");
		builder.Append(";");

		// SQL実行
		DataTable dt = mDb.ExecuteQuery( builder.ToString() );
		
		// DataRow -> データ構造に置き換える
		foreach(DataRow row in dt.Rows)
		{
			list.Add( PutData(row) );
		}
		
		return list;
	}
}

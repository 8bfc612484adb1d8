/*
 * Fetches the rating ranking as text, parses it into RankingData rows and caches the list so later
 * calls are answered from memory. GetRankingData starts no more than one request at a time, and
 * OnHttpGetAsciiData turns the reply into rows through PutRankingData.
 */
using System.Collections.Generic;

/**
 * ランキングデータ
 */
public class RankingData
{
	public string mRank;
	public string mName;
	public string mInfo;
	public string mLevel;
	public string mPvId;
}

/**
 * ランキング取得ヘルパー
 */
public class GetRankingHelper : HttpManagerListener
{
	/// <summary>
	/// リスナー
	/// </summary>
	private GetRankingHelperEventListener mListener;

	/// <summary>
	/// 取得したランキングデータのキャッシュ
	/// 2回目以降はキャッシュから返します
	/// </summary>
	private List<RankingData> mCaches = null;

	/// <summary>
	/// 取得中ならtrue
	/// </summary>
	private bool mIsNowGetting;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="listener">リスナー.</param>
	public GetRankingHelper(GetRankingHelperEventListener listener)
	{
		mListener = listener;
	}
	
	/// <summary>
	/// ランキングデータを取得します
	/// </summary>
	/// <param name="mono">コルーチンを呼び出すMonoBehaviour</param>
	public void GetRankingData(UnityEngine.MonoBehaviour mono)
	{
		if(mListener == null)
		{
			return;
		}
		
		if(mIsNowGetting)
		{
			return;
		}
		
		// A request is sent only while no parsed list is cached; after that the cached list is
		// passed back directly.
		if(mCaches == null)
		{
			mIsNowGetting = true;
			HttpManager.GetAsciiData(mono, MyLib.Define.SERVER_URL_RANKING_RATING, this);
		}
		else
		{
			mListener.OnGetRankingData(mCaches);
		}
	}

	/// <summary>
	/// イベントリスナー.
	/// </summary>
	/// <param name="data">Data.</param>
	public void OnHttpGetAsciiData(string data)
	{
		mIsNowGetting = false;

		if(string.IsNullOrEmpty(data))
		{
			mListener.OnErrorGetRankingData();
			return;
		}
		
		try
		{
			List<RankingData> rankingData = new List<RankingData>();
			// Escaped line-break and tab tokens from MyLib.Define are turned into real characters
			// before the text is split into lines and fields.
			string convertData = data.Replace(MyLib.Define.ENTER_IN_STRING, MyLib.Define.ENTER);
			string[] tmp = convertData.Split(MyLib.Define.CHAR_ENTER);
			foreach(string text in tmp)
			{
				string convertInfo = text.Replace(MyLib.Define.TAB_SPACE_IN_STRING, MyLib.Define.TAB_SPACE);
				string[] infos = convertInfo.Split(MyLib.Define.CHAR_TAB_SPACE);
				
				// 取れた数が1件以上取れていたら
				if(1 < infos.Length)
				{
					// Lines with a single field, such as an empty trailing line, are skipped.
					rankingData.Add(PutRankingData(infos));
				}
			}

			// The cache is set only after every line parsed; an exception leaves it null, so the
			// next call fetches again.
			mCaches = rankingData;			
			mListener.OnGetRankingData(rankingData);
		}
		catch
		{
			mListener.OnErrorGetRankingData();
		}
	}
	
	/// <summary>
	/// ランキングをセットする
	/// </summary>
	/// <param name="infos">Info.</param>
	private RankingData PutRankingData(string[] infos)
	{
		// Needs five fields in the order rank, name, info, level, PvId; a line with two to four
		// fields throws here, and the catch above turns the whole reply into an error.
		RankingData data = new RankingData()
		{
			mRank = infos[0],
			mName = infos[1],
			mInfo =infos[2],
			mLevel = infos[3],
			mPvId = infos[4]
		};

		return data;
	}

	public void OnHttpGetBinaryData(byte[] data)
	{
	}
}

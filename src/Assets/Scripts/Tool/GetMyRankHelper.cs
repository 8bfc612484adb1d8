/**
 * 自分のPvパチンコのランクを取得するためのヘルパークラス
 */
public class GetMyRankHelper : HttpManagerListener
{
	/// <summary>
	/// Formatted into the server URL for the rank request.
	/// </summary>
	private string mUid;

	/// <summary>
	/// リスナー
	/// </summary>
	private GetMyRankHelperEventListener mListener;

	/// <summary>
	/// 取得したランキングデータのキャッシュ
	/// 2回目以降はキャッシュから返します
	/// </summary>
	private string mCaches = null;

	/// <summary>
	/// 取得中ならtrue
	/// </summary>
	private bool mIsNowGetting;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="uid">Uid.</param>
	/// <param name="listener">Listener.</param>
	public GetMyRankHelper(string uid, GetMyRankHelperEventListener listener)
	{
		mUid = uid;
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
		
		// A request is already in flight, and its reply will reach the listener.
		if(mIsNowGetting)
		{
			return;
		}

		// After one successful reply the cached text is returned at once and no new request is
		// sent.
		if(mCaches == null)
		{
			mIsNowGetting = true;
			HttpManager.GetAsciiData(mono, string.Format(MyLib.Define.SERVER_URL_GET_MY_PVRANK_FORMAT, mUid), this);
		}
		else
		{
			mListener.OnGetMyRank(mCaches);
		}
	}
	
	/// <summary>
	/// イベントリスナー.
	/// </summary>
	/// <param name="data">Data.</param>
	public void OnHttpGetAsciiData(string data)
	{
		// Cleared first so a failed request can be retried.
		mIsNowGetting = false;

		if(string.IsNullOrEmpty(data))
		{
			// データ取得できず
			mListener.OnErrorGetMyRank("error null");
			return;
		}

		// Any reply containing "error" anywhere is passed on as the error text.
		if(data.IndexOf("error") != -1)
		{
			mListener.OnErrorGetMyRank(data);
			return;
		}
		
		try
		{
			// Cached before the listener runs, so if the listener throws, "error exception" is
			// reported yet the cache is kept.
			mCaches = data;			
			mListener.OnGetMyRank(data);
		}
		catch
		{
			mListener.OnErrorGetMyRank("error exception");
		}
	}
	

	public void OnHttpGetBinaryData(byte[] data)
	{
	}
}

/**
 * 自分のPvパチンコの討伐戦績を取得するためのヘルパークラス
 */
public class GetMyRecordHelper : HttpManagerListener
{
	/// <summary>
	/// Formatted into the server URL for the record request.
	/// </summary>
	private string mUid;

	/// <summary>
	/// リスナー
	/// </summary>
	private GetMyRecordHelperEventListener mListener;
	
	/// <summary>
	/// 取得中ならtrue
	/// </summary>
	private bool mIsNowGetting;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="uid">Uid.</param>
	/// <param name="listener">Listener.</param>
	public GetMyRecordHelper(string uid, GetMyRecordHelperEventListener listener)
	{
		mUid = uid;
		mListener = listener;
	}
	
	/// <summary>
	/// 戦績データを取得します
	/// </summary>
	/// <param name="mono">コルーチンを呼び出すMonoBehaviour</param>
	public void GetRecordData(UnityEngine.MonoBehaviour mono)
	{
		if(mListener == null)
		{
			return;
		}
		
		if(mIsNowGetting)
		{
			return;
		}

		// Nothing is cached, so every call that gets past the checks above sends a fresh request.
		mIsNowGetting = true;
		HttpManager.GetAsciiData(mono, string.Format(MyLib.Define.SERVER_URL_GET_MY_PVRECORD_FORMAT, mUid), this);
	}
	
	/// <summary>
	/// イベントリスナー.
	/// </summary>
	/// <param name="data">Data.</param>
	public void OnHttpGetAsciiData(string data)
	{
		// Cleared first so the next GetRecordData call can go out even after an error.
		mIsNowGetting = false;
		
		if(string.IsNullOrEmpty(data))
		{
			// データ取得できず
			mListener.OnErrorGetMyRecord("error null");
			return;
		}
		
		// A reply containing the substring "error" anywhere counts as a server error and is
		// forwarded as it is.
		if(data.IndexOf("error") != -1)
		{
			mListener.OnErrorGetMyRecord(data);
			return;
		}

		try
		{
			mListener.OnGetMyRecord(data);
		}
		catch
		{
			// An exception thrown by the listener's OnGetMyRecord ends up here as "error
			// exception".
			mListener.OnErrorGetMyRecord("error exception");
		}
	}
	
	public void OnHttpGetBinaryData(byte[] data)
	{
	}
}

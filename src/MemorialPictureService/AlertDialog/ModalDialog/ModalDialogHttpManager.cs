/*
 * Shows a connecting dialog with a single Cancel button while it requests text over HTTP, passing
 * itself as the HTTP callback. When the data arrives it dismisses the dialog and forwards the data
 * to the caller's listener. If Cancel was pressed first, the response is dropped and the listener
 * is never called. The cancel flag is reset on every request.
 */
using UnityEngine;
using MyLib;

public class ModalDialogHttpManager : HttpManagerListener
{
	SimpleDialogController mDialog;
	HttpManagerListener mListener;
	bool mIsCanceled;

	public void GetAsciiData(MonoBehaviour mono, GameObject parent, string url, HttpManagerListener listener)
	{
		Log.I ("ModalDialogHttpManager#GetAsciiData url=" + url);
		mListener = listener;
		mIsCanceled = false;
		var builder = new SimpleDialogBuilder();
		builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONNECTING));
		builder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_PLEASE_WAIT));
		builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_CANCEL), () => {
			//ボタンを押した時は処理をキャンセルする
			mIsCanceled = true;
		});
		builder.SetSingleButton (true);
		mDialog = builder.Show (parent);

		HttpManager.GetAsciiData (mono, url, this);
	}

	public void OnHttpGetAsciiData (string data)
	{
		Log.I ("ModalDialogHttpManager#OnHttpGetAsciiData data=" + data + ", mIsCanceled=" + mIsCanceled);
		if (mIsCanceled)
		{
			return;
		}
		mDialog.Dismiss ();
		mListener.OnHttpGetAsciiData (data);
	}

	public void OnHttpGetBinaryData (byte[] data)
	{
	}
	
}

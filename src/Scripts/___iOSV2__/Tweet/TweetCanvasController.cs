/*
 * Runs a share button that captures the screen into a temporary folder under persistentDataPath
 * and passes the image to SocialConnector.Share. A press disables the button, sets mIsOperatingNow
 * and captures, while a coroutine waits for the file, then shares, re-enables and notifies the
 * listener. A screenshot can instead be reserved now and shared later with
 * ShareReservedScreenshot. Static methods reach the one object through Instance, and Start clears
 * and recreates the folder.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.IO;
using MyLib;
using SocialConnector;

/// <summary>
/// ツイート用キャンバスのコントローラー
/// </summary>
public class TweetCanvasController : SingletonMonoBehaviour<TweetCanvasController>, TweetButtonAreaEventListener
{
	/// <summary>
	/// ツイート用画像保存ディレクトリ名
	/// </summary>
	private static readonly string DIR_NAME = "tmp/tweet";
	/// <summary>
	/// ツイート用画像ファイル名フォーマット
	/// </summary>
	private static readonly string FILE_NAME_FORMAT = "ss_{0}.png";
	/// <summary>
	/// ツイート用画像ファイル名時刻部分フォーマット
	/// </summary>
	private static readonly string TIME_FORMAT = "yyyyMMdd-HHmmssfff";

	/// <summary>
	/// ツイートボタンを押せるか
	/// </summary>
	private bool mIsEnable;
	/// <summary>
	/// ツイート動作中か
	/// </summary>
	private bool mIsOperatingNow;
	/// <summary>
	/// シェアダイアログ表示開始のリスナー
	/// </summary>
	private OnOpenShareDialogListener mOnOpenShareDialogListener;

	/// <summary>
	/// ツイートボタンタッチエリア
	/// </summary>
	[SerializeField] private Image mTweetButtonArea;
	/// <summary>
	/// ツイートボタン小アイコン
	/// </summary>
	[SerializeField] private Image mTweetIconSmall;
	/// <summary>
	/// ツイートボタン大アイコン
	/// </summary>
	[SerializeField] private Image mTweetIconLarge;

	/// <summary>
	/// 予約した画像のファイルパス
	/// </summary>
	private string mReservedFilePath;

	/// <summary>
	/// The touch area needs a TweetButtonAreaController, or GetComponent returns null and this
	/// throws; deleting before creating the folder drops captures left from an earlier run.
	/// </summary>
	private void Start() {
		// ツイートボタンタッチエリアにリスナーをセット
		this.mTweetButtonArea.GetComponent<TweetButtonAreaController>().SetListener(this);
		// キャプチャディレクトリの用意
		this.PrepareDirectory();
	}

	private void PrepareDirectory() {
		string dirPath = this.GetDataPath(DIR_NAME);
		// クリア
		this.DeleteDirectoryAll(dirPath);
		// ディレクトリを作成
		Directory.CreateDirectory(dirPath);
	}

	private void DeleteDirectoryAll(string dirPath) {
		if(Directory.Exists(dirPath)) {
			Directory.Delete(dirPath, true);
		}
	}

	private string GetDataPath(string path) {
		return Path.Combine(Application.persistentDataPath, path);
	}

	/// <summary>
	/// ツイートボタン押下時の処理
	/// </summary>
	public void OnPointerDown()
	{
		// Presses while disabled, including during a share, are ignored; disabling first blocks
		// repeated presses until Share finishes.
		if(TweetCanvasController.Instance.mIsEnable) {
			this.mIsOperatingNow = true;
			this._SetEnableTweetButton(false);

			// 画面キャプチャ
			string capturedFilePath = this.CaptureScreen();
			// シェア
			StartCoroutine(Share(capturedFilePath, TextManager.Get(TextManager.KEY.APP_NAME) + Define.SHARE_TEXT));
		}
	}

	/// <summary>
	/// 画面キャプチャ
	/// </summary>
	/// <returns>ファイルパス</returns>
	private string CaptureScreen()
	{
		// ファイルパスの決定
		string filePath = Path.Combine(DIR_NAME, this.GetFileName());
		// キャプチャ
		Application.CaptureScreenshot(filePath);
		// Returns the relative path, which on mobile platforms CaptureScreenshot resolves under
		// persistentDataPath; the file is written later, so Share rebuilds the full path and waits
		// for it.
		return filePath;
	}

	private string GetFileName() {
		// Millisecond timestamps keep names distinct unless two captures fall in the same
		// millisecond.
		return string.Format(FILE_NAME_FORMAT, DateTime.Now.ToString(TIME_FORMAT));
	}

	private IEnumerator Share(string filePath, string tweetText)
	{
		string fullPath = this.GetDataPath(filePath);
		// 「ファイルを書き込み終わる時間」またはちょっとだけ（UI表示済み状態でキャプチャしてほしいため）待つ
		DateTime start = DateTime.Now;
		DateTime end = DateTime.Now;
		// Waits until the file exists and at least 950 ms have passed. Example: a file ready after
		// 300 ms is still held to 950 ms, while one ready at 1200 ms is shared then.
		while(!File.Exists(fullPath) || (end - start).TotalMilliseconds < 950) {
			yield return null;
			end = DateTime.Now;
		}
		
		// SNSシェア
		SocialConnector.SocialConnector.Share(tweetText, null, fullPath);
		this._SetEnableTweetButton(true);
		// mIsOperatingNow clears only here, so SetEnableTweetButton calls made during the wait are
		// dropped, not queued.
		this.mIsOperatingNow = false;
		
		// シェアダイアログの表示が開始されたイベントを通知
		if(this.mOnOpenShareDialogListener != null) {
			this.mOnOpenShareDialogListener.OnOpenShareDialog();
		}
	}

	/// <summary>
	/// シェアダイアログ表示開始のリスナーをセット
	/// </summary>
	/// <param name="listener">シェアダイアログ表示開始のリスナー</param>
	public static void SetOnOpenShareDialogListener(OnOpenShareDialogListener listener)
	{
		// Only one listener is held; a new call replaces the old one, and null removes it.
		TweetCanvasController.Instance.mOnOpenShareDialogListener = listener;
	}

	/// <summary>
	/// ツイートボタンのサイズを設定して、表示状態にする。
	/// 非表示にする場合は、size[無し]を指定する。
	/// </summary>
	/// <param name="size">表示するボタンのサイズ</param>
	public static void SetVisibleTweetButton(Size size)
	{
		TweetCanvasController.Instance._SetVisibleTweetButton(size);
	}
	
	/// <summary>
	/// ツイートボタンのサイズを設定して、表示状態にする。
	/// 非表示にする場合は、size[無し]を指定する。
	/// </summary>
	/// <param name="size">表示するボタンのサイズ</param>
	private void _SetVisibleTweetButton(Size size)
	{
		// Any size other than SMALL or LARGE, such as INVISIBLE, hides the whole touch area.
		bool useTweetButton = true;
		if(size == Size.SMALL) {
			this.mTweetIconSmall.gameObject.SetActive(true);
			this.mTweetIconLarge.gameObject.SetActive(false);
		} else if(size == Size.LARGE) {
			this.mTweetIconSmall.gameObject.SetActive(false);
			this.mTweetIconLarge.gameObject.SetActive(true);
		} else {
			useTweetButton = false;
		}
		this.mTweetButtonArea.gameObject.SetActive(useTweetButton);
	}

	/// <summary>
	/// ツイートボタンが使用可能か設定する
	/// </summary>
	/// <param name="enable">ボタンが使用可能か</param>
	public static void SetEnableTweetButton(bool enable)
	{
		// シェアダイアログ表示がトリガーになっているため、設定中に表示状態が切り替わらないようにチェックが入っている
		// (表示状態が切り替わっただけだと、ツイート処理にうまく動かなくなる可能性があるため)
		if(!TweetCanvasController.Instance.mIsOperatingNow) {
			// Calls made while sharing are ignored, and Share itself ends with the button enabled.
			TweetCanvasController.Instance._SetEnableTweetButton(enable);
		}
	}
	
	/// <summary>
	/// ツイートボタンが使用可能か設定する
	/// </summary>
	/// <param name="enable">ボタンが使用可能か</param>
	private void _SetEnableTweetButton(bool enable)
	{
		this.mIsEnable = enable;
		// A disabled button stays visible at 70% alpha; both icons are set, whichever one is
		// shown.
		foreach(Image image in new Image[]{mTweetIconSmall, mTweetIconLarge}) {
			Color color = image.color;
			color.a = enable ? 1.0f : 0.7f;
			image.color = color;
		}
	}

	/// <summary>
	/// ツイート用一時保存ディレクトリを削除する
	/// </summary>
	public static void DeleteTmpDirectory() {
		var instance = TweetCanvasController.Instance;
		string dirPath = instance.GetDataPath(DIR_NAME);
		// Deletes the folder without recreating it; only PrepareDirectory, called from Start,
		// creates it.
		instance.DeleteDirectoryAll(dirPath);
	}

	/// <summary>
	/// スクリーンショットを[現時点で]予約する
	/// </summary>
	public static void ReserveScreenshot()
	{
		TweetCanvasController.Instance._ReserveScreenshot();
	}
	
	/// <summary>
	/// スクリーンショットを[現時点で]予約する
	/// </summary>
	private void _ReserveScreenshot()
	{
		// Keeps only the latest reservation, and the path is not cleared after sharing, so the
		// same image can be shared again.
		this.mReservedFilePath = this.CaptureScreen();
	}

	/// <summary>
	/// 予約しているスクリーンショットをツイートする。
	/// </summary>
	/// <param name="tweetText">ツイートするテキスト</param>
	public static void ShareReservedScreenshot(string tweetText)
	{
		TweetCanvasController.Instance._ShareReservedScreenshot(tweetText);
	}
	
	/// <summary>
	/// 予約しているスクリーンショットをツイートする。
	/// </summary>
	/// <param name="tweetText">ツイートするテキスト</param>
	private void _ShareReservedScreenshot(string tweetText)
	{
		// スクリーンショットを[現時点で]予約していないときか、他の作業中のときはreturn
		if(string.IsNullOrEmpty(this.mReservedFilePath) || this.mIsOperatingNow) {
			return;
		}

		// Sets the same busy state as a press, so presses and SetEnableTweetButton calls are
		// ignored until Share ends.
		this.mIsOperatingNow = true;
		this._SetEnableTweetButton(false);
		string filePath = string.Copy(this.mReservedFilePath);
		StartCoroutine(Share(filePath, tweetText));
	}

	/// <summary>
	/// ツイートボタンのサイズ
	/// </summary>
	public enum Size
	{
		/// <summary>
		/// First member, so a default Size value means hidden.
		/// </summary>
		INVISIBLE, // 非表示
		SMALL, // 小
		LARGE, // 大
	}
}

using System;

using Object = UnityEngine.Object;

namespace MyLib {
	/// <summary>
	/// ログ出力
	/// </summary>
	public static class Log {

		/// <summary>
		/// 区切り線
		/// </summary>
		private static readonly string FENCE = "==========";
			
		/// <summary>
		/// 情報メッセージを記録します
		/// </summary>
		/// <param name="message">メッセージ</param>
		public static void I(System.Object message) {
			// Info output is written only when Define.DEBUG is set. E always prints.
			if (isDebug()) {
				UnityEngine.Debug.Log(message);
			}
		}

		/// <summary>
		/// 情報メッセージを記録します
		/// </summary>
		/// <param name="message">メッセージ</param>
		/// <param name="context">コンテキスト</param>
		public static void I(System.Object message, Object context) {
			if (isDebug()) {
				UnityEngine.Debug.Log(message, context);
			}
		}
		
		/// <summary>
		/// エラーメッセージを記録します
		/// </summary>
		/// <param name="message">メッセージ</param>
		public static void E(System.Object message) {
			// These are three separate Debug.Log entries at info level, so the fence lines frame
			// the message in the console.
			UnityEngine.Debug.Log(FENCE);
			UnityEngine.Debug.Log(message);
			UnityEngine.Debug.Log(FENCE);
		}
		
		/// <summary>
		/// エラーメッセージを記録します
		/// </summary>
		/// <param name="message">メッセージ</param>
		/// <param name="context">コンテキスト</param>
		public static void E(System.Object message, Object context) {
			UnityEngine.Debug.Log(FENCE);
			UnityEngine.Debug.Log(message, context);
			UnityEngine.Debug.Log(FENCE);
		}
		
		/// <summary>
		/// デバッグモードか取得する
		/// </summary>
		/// <returns>デバッグモードか</returns>
		private static bool isDebug() {
			return Define.DEBUG;
		}
	}
}

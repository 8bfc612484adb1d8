/*
 * Reads a text file from the StreamingAssets folder as a coroutine and hands the whole text to a
 * listener; it must be run with StartCoroutine for the listener to be called.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace MyLib {
	/// <summary>
	/// StreamingAssets のファイル読み込み
	/// </summary>
	public static class StreamingAssetsDataManager {

		/// <summary>
		/// StreamingAssets のファイルパスを取得します
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		public static string GetStreamingAssetsFilePath(string fileName) {
			return Path.Combine(Application.streamingAssetsPath, fileName);
		}

		/// <summary>
		/// テキストファイルを読み込んでリスナーに渡します（コルーチン）
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		/// <param name="listener">リスナー</param>
		public static IEnumerator ReadAsciiData(string fileName, StreamingAssetsDataManagerListener listener) {
			string path = GetStreamingAssetsFilePath(fileName);
			string data;
			// A path containing a scheme, as on platforms where StreamingAssets sits inside a
			// packed archive, cannot be read with File, so it goes through WWW; plain paths are
			// read synchronously.
			if (path.Contains("://")) {
				WWW www = new WWW(path);
				yield return www;
				data = www.text;
			} else {
				data = File.ReadAllText(path);
			}
			listener.OnReadAsciiData(data);
			yield break;
		}
	}
}

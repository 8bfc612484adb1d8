/*
 * Keeps a capped list of scene names whose last entry is the current scene, and loads scenes
 * through Unity's SceneManager from it. Init must seed the first entry before any other call,
 * since the other methods index the last element. LoadScene pushes and loads, and BackScene pops
 * and loads. SavePoint, RestorePoint and RestoreScene only change the list or the save name, so a
 * later Refresh or BackScene loads the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MyLib {
	/// <summary>
	/// シーンの履歴を管理するクラス
	/// </summary>
	public static class LoadSceneManager {
		
		// 履歴の最大数
		private static int sHistoryMaxNum = 10;
		// 履歴のシーンリスト
		private static List<string> sPrevSceneNames = new List<string>();
		// セーブポイントのシーン名
		private static string sSaveSceneName = null;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="firstSceneName">初期のシーン名称</param>
		public static void Init (string firstSceneName) {
			// Each call appends, so calling Init twice leaves the same name in the list twice.
			sPrevSceneNames.Add(firstSceneName);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="firstSceneName">初期のシーン名称</param>
		/// <param name="historyMaxNum">履歴の最大数</param>
		public static void Init (string firstSceneName, int historyMaxNum) {
			sPrevSceneNames.Add(firstSceneName);
			sHistoryMaxNum = historyMaxNum;
		}

		/// <summary>
		/// シーンを移動する
		/// </summary>
		/// <param name="sceneName">移動先のシーン名称</param>
		public static void LoadScene(string sceneName) {
			// 今のシーン指定だった場合は履歴に追加しない。
			if (!sPrevSceneNames[sPrevSceneNames.Count - 1].Equals(sceneName)) {
				// Example with the cap at 10: pushing an eleventh name drops the oldest, keeping
				// the count at 10.
				sPrevSceneNames.Add(sceneName);
				if (sPrevSceneNames.Count > sHistoryMaxNum) {
					sPrevSceneNames.RemoveAt(0);
				}
			}
			Refresh();
		}

		/// <summary>
		/// 今のシーンを履歴から外して一つ前のシーンに移動する
		/// </summary>
		public static void BackScene() {
			// Needs at least two entries; with only one, the list empties and the index in Refresh
			// throws.
			sPrevSceneNames.RemoveAt(sPrevSceneNames.Count - 1);
			Refresh();
		}

		/// <summary>
		/// 今のシーンに移動する
		/// </summary>
		public static void Refresh() {
			// Arriving at the save-point scene clears it, so RestorePoint no longer trims back to
			// it afterwards.
			if (sPrevSceneNames[sPrevSceneNames.Count - 1].Equals(sSaveSceneName)) {
				sSaveSceneName = null;
			}
			DebugPrint();
			UnityEngine.SceneManagement.SceneManager.LoadScene(sPrevSceneNames[sPrevSceneNames.Count - 1]);
		}

		/// <summary>
		/// 戻る遷移だけで帰ってこれるところをセーブポイントに設定する。
		/// SavePointメソッドを呼んだシーンが戻る遷移だけで帰ってこれるシーンになる。
		/// </summary>
		public static void SavePoint () {
			sSaveSceneName = sPrevSceneNames[sPrevSceneNames.Count - 1];
		}
		
		/// <summary>
		/// セーブポイントに設定したシーンまで履歴を戻した状態にする。
		/// 見つからない時は先頭のシーンまで戻す
		/// </summary>
		public static void RestorePoint () {
			if (sSaveSceneName != null) {
				// Pops entries until the save-point scene is on top or one entry remains. For
				// example, [Title, Menu, Shop, Item] with save Menu leaves [Title, Menu]. Nothing
				// is loaded here.
				do {
					if (sPrevSceneNames[sPrevSceneNames.Count - 1].Equals(sSaveSceneName)) {
						break;
					}
					sPrevSceneNames.RemoveAt(sPrevSceneNames.Count - 1);
				} while (sPrevSceneNames.Count > 1);
				sSaveSceneName = null;
			}
		}

		/// <summary>
		/// RestorePointメソッドで適用されるセーブポイント情報を削除する
		/// </summary>
		public static void RemoveSavePoint () {
			sSaveSceneName = null;
		}
		
		/// <summary>
		/// 指定したシーンまで履歴を戻した状態にする。
		/// 見つからない時は先頭のシーンまで戻す
		/// </summary>
		/// <param name="sceneName">遷移したことにする指定シーン名称</param>
		public static void RestoreScene (string sceneName) {
			if (sceneName != null) {
				// Same trimming as RestorePoint, but toward the given name, and the save point is
				// left untouched.
				do {
					if (sPrevSceneNames[sPrevSceneNames.Count - 1].Equals(sceneName)) {
						break;
					}
					sPrevSceneNames.RemoveAt(sPrevSceneNames.Count - 1);
				} while (sPrevSceneNames.Count > 1);
			}
		}
		
		/// <summary>
		/// 現在の履歴の件数を取得する
		/// </summary>
		/// <returns>履歴の件数</returns>
		public static int GetStackSceneCount () {
			return sPrevSceneNames.Count;
		}
		
		/// <summary>
		/// デバッグ用
		/// </summary>
		private static void DebugPrint() {
			if (Define.DEBUG) {
				Log.I("LoadSceneManager sceneHistory");
				foreach (string str in sPrevSceneNames) {
					Log.I(str);
				}
				Log.I("LoadSceneManager sSaveSceneName=" + sSaveSceneName);
			}
		}
	}
}

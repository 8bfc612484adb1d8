/*
 * Schedules an Android notification for the end of an exploration when the app is paused or quit
 * while UserData.LeftStateFlg is set, and withdraws it on resume. One instance survives scene
 * loads. The static methods all route through LocalNotification with the same key, so reserve,
 * cancel and clear target one notification.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

namespace MyLib {
	// いろんな実行中に通知を出すクラス（アンドロイド用）

	public class NotificationManager : MonoBehaviour {

		private static readonly int PRIMARY_KEY_EXPLORE_FINISH; // 探索終了

        public NotificationManager() { }
		
        # region シングルトン

        private static NotificationManager instance = null;

        private static NotificationManager Instance {
            get {
                if (instance == null) {
                    instance = (NotificationManager)FindObjectOfType(typeof(NotificationManager));

                    if (instance == null) {
                        Debug.LogError(typeof(NotificationManager) + "is nothing");
                    }
                }
                return instance;
            }
        }

        public void Awake() {
            // A later copy finds the existing instance through Instance and destroys its own
            // GameObject, so only one copy handles pause events.
            if (this != Instance) {
                Destroy(this.gameObject);
                return;
            }
            DontDestroyOnLoad(this.gameObject);
        }
        #endregion

        // 探索終了の通知
        public static void ReserveExploreFinish() {      
			string title = TextManager.Get(TextManager.KEY.LABEL_FINISH_EXPLORE);
			string message = TextManager.Get(TextManager.KEY.LABEL_TAP_TO_START);			
			// Remaining time is rounded up to whole seconds, so 12.2 becomes 13; nothing is
			// reserved when the result is zero or negative.
			int time = (int)Math.Ceiling(LeftTimeKeeper.GetTimeToComplete().TotalSeconds);
			if (time > 0){
            	LocalNotification.Reserve(title, message, time, PRIMARY_KEY_EXPLORE_FINISH);
			}
		}
		public static void CancelExploreFinish(){
			LocalNotification.Cancel(PRIMARY_KEY_EXPLORE_FINISH);
		}
		public static void ClearExploreFinish(){
			LocalNotification.Clear(PRIMARY_KEY_EXPLORE_FINISH);
		}

		private void OnApplicationPause(bool pauseStatus){          
			// 一時停止
            if (UserData.LeftStateFlg) {
                if (pauseStatus) {
					ReserveExploreFinish();
				}
				else{
					CancelExploreFinish();
				}
            }
            
            // 起動
			if (pauseStatus) {

			} else {
            	// Every resume clears the shown notification, whether or not the flag is set.
            	ClearExploreFinish();
			}
		}
		
		private void OnApplicationQuit(){
			if (UserData.LeftStateFlg) {
				ReserveExploreFinish();
			}
		}
	}
}

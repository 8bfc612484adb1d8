/*
 * Calls a Java notification plugin on Android through Unity's JNI wrappers to schedule, cancel and
 * clear local notifications identified by an integer key. Each call fetches the current activity
 * from UnityPlayer, creates a plugin object, and invokes one Java method with the activity as the
 * first argument.
 */
using UnityEngine;
using System;

// アンドロイドネイティブ通知 /////

public static class LocalNotification {

    private static readonly string NAME_UNITY_PLAYER = "com.unity3d.player.UnityPlayer";
    private static readonly string NAME_ACTIVITY = "currentActivity";
    private static readonly string NAME_NOTIFICATION_CLASS = "com.brivonex.unitylocalnotificationplugin.LocalNotification";

    public static void Reserve (string title, string message, int time, int primaryKey) {
        try {
            // The nested using blocks dispose each JNI reference when the call returns, so no Java
            // handles are held between calls.
            using (var unityClass = new AndroidJavaClass(NAME_UNITY_PLAYER)) {
                using (var currentActivity = unityClass.GetStatic<AndroidJavaObject>(NAME_ACTIVITY)) {
                    using (var notificationClass = new AndroidJavaObject(NAME_NOTIFICATION_CLASS)) {
                        // Title, message, time and key are passed unchanged; NotificationManager
                        // passes time as whole seconds.
                        notificationClass.Call("reserve", currentActivity, title, message, time, primaryKey);
                    }
                }
            }
        }
        catch (Exception e) {
            // Any exception, such as the Java class not being found, is only logged, so callers
            // never see a failure.
            Debug.Log(e.ToString());
        }
    }

    public static void Cancel (int primaryKey) {
        try {
            using (var unityClass = new AndroidJavaClass(NAME_UNITY_PLAYER)) {
                using (var currentActivity = unityClass.GetStatic<AndroidJavaObject>(NAME_ACTIVITY)) {
                    using (var notificationClass = new AndroidJavaObject(NAME_NOTIFICATION_CLASS)) {
                        notificationClass.Call("reserveCancel", currentActivity, primaryKey);
                    }
                }
            }
        }
        catch (Exception e) {
            Debug.Log(e.ToString());
        }
    }

    public static void Clear (int primaryKey) {
        try {
            using (var unityClass = new AndroidJavaClass(NAME_UNITY_PLAYER)) {
                using (var currentActivity = unityClass.GetStatic<AndroidJavaObject>(NAME_ACTIVITY)) {
                    using (var notificationClass = new AndroidJavaObject(NAME_NOTIFICATION_CLASS)) {
                        notificationClass.Call("clear", currentActivity, primaryKey);
                    }
                }
            }
        }
        catch (Exception e) {
            Debug.Log(e.ToString());
        }
    }
}

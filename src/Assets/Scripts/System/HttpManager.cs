/*
 * Runs HTTP requests as coroutines on a caller-supplied MonoBehaviour, using Unity's WWW, and
 * hands the result to a listener once the request finishes. Each public method starts the matching
 * private iterator. The iterator yields the WWW object, so Unity resumes it after the response or
 * error arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class HttpManager {

    // 非同期通信
    // ※http://からのURL指定が無いと例外が発生する
    public static void GetAsciiData (MonoBehaviour mono, string url, HttpManagerListener listener) {
        // With a null host no request starts, and the listener is never called.
        if (mono != null) {
            mono.StartCoroutine(GetAsciiData(url, listener));
        }
    }
    public static void GetBinaryData (MonoBehaviour mono, string url, HttpManagerListener listener) {
        if (mono != null) {
            mono.StartCoroutine(GetBinaryData(url, listener));
        }
    }
    static IEnumerator GetAsciiData (string url, HttpManagerListener listener) {
        // wwwを作成
        WWW www = new WWW(url);

        // 非同期通信が完了するまで待機
        yield return www;

        // 完了した時の処理 (通信エラーは null: 空の返事と区別する)
        if (listener != null) {
            // An error yields null, which callers can tell apart from an empty but successful
            // body.
            listener.OnHttpGetAsciiData(string.IsNullOrEmpty(www.error) ? www.text : null);
        }
    }
    static IEnumerator GetBinaryData (string url, HttpManagerListener listener) {
        // wwwを作成
        WWW www = new WWW(url);

        // 非同期通信が完了するまで待機
        yield return www;

        // 完了した時の処理
        if (listener != null) {
            listener.OnHttpGetBinaryData(www.bytes);
        }
    }

    // プッシュデータ送信
    public static void PushData (MonoBehaviour mono, string url, WWWForm form, HttpPushEventListener listener) {
        if (mono != null) {
            mono.StartCoroutine(PushData(url, form, listener));
        }
    }
    static IEnumerator PushData (string url, WWWForm form, HttpPushEventListener listener) {
        // wwwを作成
        WWW www = new WWW(url, form);

        // 非同期通信が完了するまで待機
        yield return www;

        // 完了した時の処理
        if (listener != null) {
            bool isError = !string.IsNullOrEmpty(www.error) ? true : false;
            listener.OnFinishPushData(isError, www.text);
        }
    }
}

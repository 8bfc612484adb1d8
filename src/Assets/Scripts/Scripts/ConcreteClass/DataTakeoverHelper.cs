/*
 * Exchanges takeover requests and game data with the server for a user id. Start and finish
 * requests go out through Post as ASCII GETs and store their flag in mFlg, which
 * OnHttpGetAsciiData uses to pick the listener that hears the reply. PostGameData packs the local
 * database file into a DataBox, serializes it with encryption and compression, and uploads it as a
 * form, with the reply arriving in OnFinishPushData. GetGameData downloads a DataBox, unpacks its
 * database bytes and copies them over the local database file. Start and finish share mFlg, so a
 * reply is routed by whichever flag was set last.
 */
using UnityEngine;
using MyLib;
using System.IO;
using static UserData;

public class DataTakeoverHelper : HttpManagerListener, HttpPushEventListener
{
    /// <summary>
    /// 1 means start takeover and 2 means finish takeover; it is set before each request so the
    /// ASCII reply can be routed. PostGameData also sets it to 1, but push replies never read it.
    /// </summary>
    private int mFlg;
    private StartTakeoverEventListener mStartListener;
    private FinishTakeoverEventListener mFinishListener;
    private PostGameDataEventListener mPostListener;
    private GetGameDataEventListener mGetListener;

    public void StartDataTakeover(MonoBehaviour mono, string uid, StartTakeoverEventListener listener)
    {
        mStartListener = listener;
        Post(mono, uid, 1);
    }

    public void FinishDataTakeover(MonoBehaviour mono, string uid, FinishTakeoverEventListener listener)
    {
        mFinishListener = listener;
        Post(mono, uid, 2);
    }

    /// <summary>
    /// mFlg is set before the request goes out because OnHttpGetAsciiData reads it when the reply
    /// arrives. The uid and flag are both formatted into the URL.
    /// </summary>
    private void Post(MonoBehaviour mono, string uid, int flg)
    {
        mFlg = flg;
        string url = string.Format(Define.SERVER_URL_POST_DATA_TAKEOVER_ID, uid, flg);
        HttpManager.GetAsciiData(mono, url, this);
    }

    /// <summary>
    /// Any flag other than 1 or 2 drops the reply without calling a listener.
    /// </summary>
    public void OnHttpGetAsciiData(string data)
    {
        switch (mFlg)
        {
            case 1:
                OnStartResult(data);
                break;
            case 2:
                OnFinishResult(data);
                break;
            default:
                break;
        }
    }

    private void OnStartResult(string data)
    {
        // Only the exact reply "ok" counts as success; any other text, including null, goes to the
        // error callback.
        if ("ok".Equals(data))
        {
            mStartListener.OnStartTakeover();
        }
        else
        {
            mStartListener.OnErrorStartTakeover();
        }
    }

    private void OnFinishResult(string data)
    {
        if ("ok".Equals(data))
        {
            mFinishListener.OnFinishTakeover();
        }
        else if ("al".Equals(data))
        {
            //既に引き継ぎが完了していた場合
            mFinishListener.OnAlreadyFinished();
        }
        else
        {
            mFinishListener.OnErrorFinishTakeover();
        }
    }

    /// <summary>
    /// Replies shorter than 250 bytes are reported as an error and nothing is written.
    /// </summary>
    public void OnHttpGetBinaryData(byte[] data)
    {
        if (data.Length < 250)
        {
            mGetListener.OnErrorGetGameData();
        }
        else
        {
            //ファイルに書き込む
            FileStream fs = new FileStream(DataSerializer.GetFilePath(Define.FILE_NAME_OF_RECV_GAMEDATA_1), FileMode.Create, FileAccess.Write);
            fs.Write(data, 0, data.Length);
            fs.Close();

            // The serializer is set to the same key, IV and compression setting that PostGameData
            // uses, before the received file is read back as a DataBox.
            DataSerializer.EnableEncryption(Define.ENCRYPTION_KEY_OF_DATA_SERIALIZER, Define.ENCRYPTION_IV_OF_DATA_SERIALIZER);
            DataSerializer.EnableCompression(true);

            //古いファイルを消しておく
            DataSerializer.RemoveData(Define.FILE_NAME_OF_RECV_GAMEDATA_1);
            DataSerializer.RemoveData(Define.FILE_NAME_OF_RECV_GAMEDATA_2);

            UserData.DataBox box = DataSerializer.GetData<UserData.DataBox>(Define.FILE_NAME_OF_RECV_GAMEDATA_1);
            // BoxToData unpacks the box, and mDbData then holds the database bytes that are
            // written to the second file.
            box.BoxToData();

            fs = new FileStream(DataSerializer.GetFilePath(Define.FILE_NAME_OF_RECV_GAMEDATA_2), FileMode.Create, FileAccess.Write);
            fs.Write(box.mDbData, 0, box.mDbData.Length);
            fs.Close();

            // The third argument allows overwriting, so the existing local database file is
            // replaced by the received one.
            File.Copy(DataSerializer.GetFilePath(Define.FILE_NAME_OF_RECV_GAMEDATA_2), MyDatabase.GetDbFilePath(), true);
            mGetListener.OnFinishGetGameData();
        }
    }

    /// <summary>
    /// Stores the listener, configures encryption and compression, fills a DataBox with the raw
    /// bytes of the file at dbPath, and sends it with flag 1 under the send file name.
    /// </summary>
    public void PostGameData(MonoBehaviour mono, string uid, string dbPath, PostGameDataEventListener listener)
    {
        mPostListener = listener;

        DataSerializer.EnableEncryption(Define.ENCRYPTION_KEY_OF_DATA_SERIALIZER, Define.ENCRYPTION_IV_OF_DATA_SERIALIZER);
        DataSerializer.EnableCompression(true);

        DataBox box = DataBox.GetBox();
        box.mDbData = File.ReadAllBytes(dbPath);

        PostGameData(mono, uid, box, Define.FILE_NAME_OF_SEND_GAMEDATA, 1);
    }

    /// <summary>
    /// SetData serializes obj to savePath, and the resulting file is read back as raw bytes so the
    /// upload carries exactly what the serializer wrote. The form has fields uid, flg and a file
    /// part named after savePath with a zip MIME type.
    /// </summary>
    private void PostGameData(MonoBehaviour mono, string uid, System.Object obj, string savePath, int flg)
    {
        mFlg = flg;

        DataSerializer.SetData(savePath, obj);
        byte[] data = File.ReadAllBytes(DataSerializer.GetFilePath(savePath));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("uid", uid);
        wwwForm.AddField("flg", flg);
        wwwForm.AddBinaryData("file", data, savePath, "application/zip");

        HttpManager.PushData(mono, Define.SERVER_URL_POST_GAMEDATA, wwwForm, this);
    }


    /// <summary>
    /// The upload succeeds only if the transport reports no error and the body is exactly "ok".
    /// </summary>
    public void OnFinishPushData(bool isError, string data)
    {
        if (isError || !"ok".Equals(data))
        {
            mPostListener.OnErrorPostGameData();
        }
        else
        {
            mPostListener.OnFinishPostGameData();
        }
    }

    /// <summary>
    /// The reply arrives in OnHttpGetBinaryData, which uses mGetListener, so the listener is stored
    /// before the request is sent.
    /// </summary>
    public void GetGameData(MonoBehaviour mono, string uid, GetGameDataEventListener listener)
    {
        mGetListener = listener;
        string url = string.Format(Define.SERVER_URL_GET_GAMEDATA, uid);
        HttpManager.GetBinaryData(mono, url, this);
    }
}

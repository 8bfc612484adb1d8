/*
 * Sends a user name change over HTTP and reports the outcome to the listener given with the
 * request.
 */
using UnityEngine;
using MyLib;
using System;

public class UpdateUserNameHelper : HttpManagerListener
{
    private OnFinishUpdateUserNameEventListener mListener;
    private string mUserName;
    
    public void UpdateUserName(MonoBehaviour mono, string uid, string userName, OnFinishUpdateUserNameEventListener listener)
    {
        mListener = listener;
        mUserName = userName;
        var encUserName = Uri.EscapeDataString(userName);
        var url = string.Format(Define.SERVER_URL_UPDATE_USERNAME_FORMAT, uid, encUserName);
        HttpManager.GetAsciiData(mono, url, this);
    }
    
    public void OnHttpGetAsciiData(string data)
    {
        // A null reply is an error, an empty reply is success and reports the requested name, and
        // any other text is passed on as the error message.
        if (data == null){
            mListener.OnErrorUpdateUserName("error null");
        } else if (data.Length == 0){
            mListener.OnFinishUpdateUserName(mUserName);
        } else {
            mListener.OnErrorUpdateUserName(data);
        }
    }
    
    public void OnHttpGetBinaryData(byte[] data)
    {
    }
}

/*
 * Resolves a user name and password to a user id, then resolves that id to a name and a pvId, in
 * two chained HTTP requests. GetUserId starts a GetUserIdHandler, and on success that handler
 * calls back into GetUserInfo, which starts a GetUserInfoHandler. Both handlers report through
 * this helper, which implements the listener interface itself and forwards each success or error
 * to the wrapped listener. A null listener makes both entry points return without sending
 * anything.
 */
using UnityEngine;
using UnityEngine.UI;
using MyLib;
using System;

public class GetUserIdHelper : OnFinishGetUserInfoEventListener
{
    private OnFinishGetUserInfoEventListener mListener;
    
    
    public GetUserIdHelper(OnFinishGetUserInfoEventListener listener){
        mListener = listener;
    }
    
    public void GetUserId(MonoBehaviour mono, string userName, string userPass){
        if (mListener == null) return;
        new GetUserIdHandler(this).invoke(mono, userName, userPass);
    }
    
    public void GetUserInfo(MonoBehaviour mono, string uid){
        if (mListener == null) return;
        new GetUserInfoHandler(this).invoke(mono, uid);
    }
    
    public void OnFinishGetUserInfo(string uid, string userName, string pvId){
        mListener.OnFinishGetUserInfo(uid, userName, pvId);
    }
    
    public void OnErrorGetUserInfo(string errorText){
        mListener.OnErrorGetUserInfo(errorText);
    }
    
    private class GetUserIdHandler : HttpManagerListener
    {
        /// <summary>
        /// Kept so the follow-up info request can run on the same MonoBehaviour.
        /// </summary>
        private MonoBehaviour mMono;
        private GetUserIdHelper mParent;

        public GetUserIdHandler(GetUserIdHelper parent){
            mParent = parent;
        }

        public void invoke(MonoBehaviour mono, string userName, string userPass)
        {
            mMono = mono;
            // Both values are percent-escaped so that reserved characters are sent as data inside
            // the URL query.
            var encUserName = Uri.EscapeDataString(userName);
            var encUserPass = Uri.EscapeDataString(userPass);
            var url = string.Format(Define.SERVER_URL_GET_USER_ID_FORMAT, encUserName, encUserPass);
            HttpManager.GetAsciiData(mono, url, this);
        }

        public void OnHttpGetAsciiData(string data)
        {
            if (string.IsNullOrEmpty(data)){
                mParent.OnErrorGetUserInfo("error null");
            } else if (data.IndexOf("error") != -1){
                mParent.OnErrorGetUserInfo(data);
            } else {
                mParent.GetUserInfo(mMono, data);
            }
        }

        public void OnHttpGetBinaryData(byte[] data)
        {
        }
    }
    
    private class GetUserInfoHandler : HttpManagerListener
    {
        private MonoBehaviour mMono;
        private GetUserIdHelper mParent;
        private string mUid;

        public GetUserInfoHandler(GetUserIdHelper parent){
            mParent = parent;
        }

        public void invoke(MonoBehaviour mono, string uid)
        {
            mMono = mono;
            // On success the reported uid is this requested one, not a value read from the reply.
            mUid = uid;
            var url = string.Format(Define.SERVER_URL_GET_USER_INFO_FORMAT, uid);
            HttpManager.GetAsciiData(mono, url, this);
        }

        public void OnHttpGetAsciiData(string data)
        {
            if (string.IsNullOrEmpty(data)){
                mParent.OnErrorGetUserInfo("error null");
            } else if (data.IndexOf("error") != -1){
                mParent.OnErrorGetUserInfo(data);
            } else {
                // Each TAB_SPACE_IN_STRING sequence is replaced by TAB_SPACE before splitting on
                // CHAR_TAB_SPACE. Field 0 is pvId and field 1 is the user name, extra fields are
                // ignored, and fewer than two fields is an error.
                var value = data.Replace(Define.TAB_SPACE_IN_STRING, Define.TAB_SPACE);
                var values = value.Split(Define.CHAR_TAB_SPACE);
                if (values.Length < 2){
                    mParent.OnErrorGetUserInfo("error broken");
                } else {
                    var uid = mUid;
                    var pvId = values[0];
                    var userName = values[1];
                    mParent.OnFinishGetUserInfo(uid, userName, pvId);
                }
            }
        }

        public void OnHttpGetBinaryData(byte[] data)
        {
        }
    }
}

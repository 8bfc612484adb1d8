/*
 * Reports one of three clear flags to the server. When the server answers "ok", it marks the
 * matching UserData flag and saves UserData. Each public static entry builds a fresh instance, so
 * mFlg belongs to that single request. The number 1, 2 or 3 goes into the URL and comes back
 * through the switch, so the two must stay matched. Any reply other than "ok" leaves UserData
 * untouched.
 */
using UnityEngine;
using MyLib;
using System;

public class GameFlgManager : HttpManagerListener
{
    /// <summary>
    /// Holds the flag sent by this instance's request, which is read back when the reply arrives.
    /// </summary>
    private int mFlg;
    
    private GameFlgManager(){
    }
    
    public static void PostGameClearFlg(MonoBehaviour mono){
        new GameFlgManager().PostGameClearFlg(mono, UserData.UserId);
    }
    
    private void PostGameClearFlg(MonoBehaviour mono, string uid){
        Post(mono, uid, 1);
    }
    
    public static void PostElizaClearFlg(MonoBehaviour mono){
        new GameFlgManager().PostElizaClearFlg(mono, UserData.UserId);
    }
    
    private void PostElizaClearFlg(MonoBehaviour mono, string uid){
        Post(mono, uid, 2);
    }
    
    public static void PostOmakeClearFlg(MonoBehaviour mono){
        new GameFlgManager().PostOmakeClearFlg(mono, UserData.UserId);
    }
    
    private void PostOmakeClearFlg(MonoBehaviour mono, string uid){
        Post(mono, uid, 3);
    }
    
    private void Post(MonoBehaviour mono, string uid, int flg)
    {
        mFlg = flg;
        var url = string.Format(MyLib.Define.SERVER_URL_POST_GAME_DATA_FLG, uid, flg);
        HttpManager.GetAsciiData(mono, url, this);
    }
    
	public void OnHttpGetAsciiData(string data)
    {
        if ("ok".Equals(data)){
            switch (mFlg){
                case 1:
                    UserData.GameClearAlreadyPostFlg = true;
                    break;
                case 2:
                    UserData.ElizaClearAlreadyPostFlg = true;
                    break;
                case 3:
                    UserData.OmakeClearAlreadyPostFlg = true;
                    break;
            }
            UserData.Save();
        }
    }

	public void OnHttpGetBinaryData(byte[] data)
    {
    }
}

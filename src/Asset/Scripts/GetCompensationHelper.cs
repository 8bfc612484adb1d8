using UnityEngine;
using MyLib;
using System;
using System.Collections.Generic;

public class GetCompensationHelper : HttpManagerListener
{
    private GetCompensationHelperEventListener mListener;


    
    private GetCompensationHelper(GetCompensationHelperEventListener listener){
        this.mListener = listener;
    }
    
    public static void GetCompensation(MonoBehaviour mono, string userId, GetCompensationHelperEventListener listener){
        new GetCompensationHelper(listener).GetCompensation(mono, userId);
    }
    
    private void GetCompensation(MonoBehaviour mono, string userId){
        var url = string.Format(Define.SERVER_URL_GET_COMPENSATION, userId);
        HttpManager.GetAsciiData(mono, url, this);
    }

	public void OnHttpGetAsciiData(string data)
    {
        var giftExists = false;
        var giftConfirmed = false;
        var giftScCost = 0L;
        var giftAbilityCost = 0L;
        var giftMedalCost = 0L;
        var giftItemGachaData = new List<long[]>();
        
        // A null or empty reply still reaches the listener, with both flags false, all costs 0 and
        // an empty list.
        if (!string.IsNullOrEmpty(data)){
            var sp = data.Split(Define.CHAR_ENTER);
            for (var i = 0; i < sp.Length; i ++){
                var nums = StringUtil.ParseNumsArrayStringToLongList(sp[i]);
                if (i == 0){
                    // Only exactly 1 counts as true. For example, a first line parsing to [1, 0]
                    // gives giftExists true and giftConfirmed false.
                    giftExists = nums[0] == 1;
                    giftConfirmed = nums[1] == 1;
                } else if (i == 1){
                    giftScCost = nums[0];
                    giftAbilityCost = nums[1];
                    giftMedalCost = nums[2];
                } else {
                    giftItemGachaData.Add(nums.ToArray());
                }
            }
        }
        
        mListener.OnGetCompensation(
            giftExists, giftConfirmed,
            giftScCost, giftAbilityCost, giftMedalCost,
            giftItemGachaData);
    }

	public void OnHttpGetBinaryData(byte[] data)
    {
    }
}

/*
 * Runs the in-app purchase screen. It asks the native layer for the prices of every product in the
 * purchase master table, builds one row per product, and sends a purchase request when a row is
 * tapped. Results arrive through the NativePurchaseEventListener callbacks registered in Start. A
 * failed price lookup is retried three times before the screen gives up, and mIsCanceled makes
 * callbacks ignored once the user has cancelled. After a failed purchase the list is cleared and
 * rebuilt, and mIsResetPurchaseInfo skips the caution dialog that the first load shows.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MyLib;

/**
 * グローバルメニューの課金画面のコントローラクラスです.
 */
public class GlobalMenuShopController : AbstractSimpleItemTableViewController, NativePurchaseEventListener
{
    /// <summary>
    /// Set to 0 in Start; OnErrorGetPurchaseInfo retries while it is below 3.
    /// </summary>
    private int mRetryCnt;//PurchaseInfoの取得失敗時に無限ループにならない用のカウント変数
    /// <summary>
    /// Loaded once from the master table and reused; row ids come from its id field and price
    /// lookups use its productId.
    /// </summary>
    private List<PurchaseMasterData> mPurchaseMasterDataList;
    /// <summary>
    /// Set by the connect dialog's Cancel button; once true, both price callbacks return at once.
    /// </summary>
    private bool mIsCanceled;
    /// <summary>
    /// Holds the connect dialog so the price callbacks can dismiss it.
    /// </summary>
    private SimpleDialogController mDialog;
    /// <summary>
    /// Wait dialog shown during a purchase; each of the three purchase callbacks dismisses it.
    /// </summary>
    private NoButtonDialogController mNoButtonDialog;
    /// <summary>
    /// True only between ResetPurchaseInfo and the next successful price result.
    /// </summary>
    private bool mIsResetPurchaseInfo;

	protected override void Start()
	{
		Log.I("GlobalMenuShopController#Start");

		base.Start();

        TweetCanvasController.SetEnableTweetButton(false);
        // The listener is registered before the first request so the price callback reaches this
        // instance.
        NativeLauncher.Instance.SetNativePurchaseEventListener(this);
        
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append(TextManager.Get(TextManager.KEY.MENU_GLOBAL));
		builder.Append(Define.ENTER);
		builder.Append(TextManager.Get(TextManager.KEY.MENU_SHOP));
		
		SetHeaderNaviLabel(builder.ToString());

        mRetryCnt = 0;
        // The table is drawn empty first; rows are added only once prices arrive.
        UpdateContents();

        ShowNowConnectDialog();
        RequestGetPurchaseInfo();
	}

    private void ShowNowConnectDialog()
    {
        SimpleDialogBuilder builder = new SimpleDialogBuilder();
        builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONNECTING));
        builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_PLEASE_WAIT));
        // The single button is Cancel, which leaves the scene.
        builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), () =>
        {
            mIsCanceled = true;
            LoadSceneManager.BackScene();
        });
        builder.SetSingleButton(true);
        mDialog = builder.Show(mBackground);
    }

    private void ShowNoButtonDialog()
    {
        NoButtonDialogBuilder builder = new NoButtonDialogBuilder();
        builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONNECTING));
        builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_PLEASE_WAIT));
        mNoButtonDialog = builder.Show(mBackground);
    }

    private void RequestGetPurchaseInfo()
    {
        if (mPurchaseMasterDataList == null)
        {
            mPurchaseMasterDataList = MyDatabase.Instance.GetPurchaseMasterTable().SelectAll();
        }

        List<string> productIdList = new List<string>();
        foreach (var purchaseMasterData in mPurchaseMasterDataList)
        {
            productIdList.Add(purchaseMasterData.productId);
        }
        // Example: three master rows produce a three-item productId array.
        NativeLauncher.Instance.RequestGetPurchaseInfo(productIdList.ToArray());
    }

	/**
	 * メニューボタンがクリックされた場合に呼ばれます.
	 * 
	 * @param index 選択された場所
	 */
	protected override void OnClickMenuButton(int index)
	{
		Log.I("GlobalMenuShopController#OnClickMenuButton index=" + index);

        // Rows are matched by id, not by position. A tap does nothing, not even the sound, when
        // UserData.IsCanAddGold(purchaseData.num) is false.
        foreach (var purchaseData in mPurchaseMasterDataList)
        {
            if (purchaseData.id == index && UserData.IsCanAddGold(purchaseData.num))
            {
                BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

                ShowNoButtonDialog();
                NativeLauncher.Instance.RequestPurchasing(purchaseData.productId);
            }
        }
	}
	
	/** 戻るボタンがクリックされた場合に呼ばれます. */
	protected override void OnClickReturnButton()
	{
		Log.I("GlobalMenuShopController#OnClickReturnButton");
		
		BgmManager.PlaySound(MyLib.Define.SOUND_CANCEL);

        LoadSceneManager.BackScene();
	}

    public void OnFinishGetPurchaseInfo(Dictionary<string, PurchaseItemInfo> purchaseInfos)
    {
        if (mIsCanceled)
        {
            return;
        }

        // Every productId must be a key in purchaseInfos; the Dictionary indexer throws if one is
        // missing.
        mDialog.Dismiss();

        MyDatabase db = MyDatabase.Instance;
        foreach (var purchaseData in mPurchaseMasterDataList)
        {
            var purchaseInfo = purchaseInfos[purchaseData.productId];
            StringBuilder builder = new StringBuilder();
            builder.Append(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(purchaseData.nameId).define));
            builder.Append(Define.SPACE);
            builder.Append(purchaseInfo.price);
            // Row label is the product name, Define.SPACE, then the native price string, with the
            // master id as the row id.
            AddItemData(purchaseData.id, builder.ToString());
        }
        UpdateContents();

        // After a reset, the caution dialog is not shown again, and clearing the flag lets a later
        // load behave like the first.
        if (mIsResetPurchaseInfo)
        {
            mIsResetPurchaseInfo = false;
            return;
        }

        SimpleDialogBuilder dialogBuilder = new SimpleDialogBuilder();
        dialogBuilder.SetHeight(600);
        dialogBuilder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
        dialogBuilder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_PURCHASE_CAUTION));
        dialogBuilder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
        // Return leaves the shop; OK only closes the caution dialog.
        dialogBuilder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_RETURN), () =>
        {
            LoadSceneManager.BackScene();
        });
        dialogBuilder.Show(mBackground);
    }

    public void OnErrorGetPurchaseInfo()
    {
        if (mIsCanceled)
        {
            return;
        }

        // Example: the first error raises mRetryCnt from 0 to 1 and retries. The fourth error
        // finds 3 and shows the failure dialog, so up to four requests are made.
        if(mRetryCnt < 3)
        {
            //３回までは再試行する
            mRetryCnt++;
            RequestGetPurchaseInfo();
        }
        else
        {
            // The connect dialog stays open through retries and is dismissed only here or on
            // success.
            mDialog.Dismiss();
            SimpleDialogBuilder builder = new SimpleDialogBuilder();
            builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
            builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_ERROR_GET_INFO));
            builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), () =>
            {
                LoadSceneManager.BackScene();
            });
            builder.SetSingleButton(true);
            builder.Show(mBackground);
        }
    }

    public void OnFinishPurchasing(string productId, string isoCurrencyCode)
    {
        mNoButtonDialog.Dismiss();

        // A fresh SelectAll is used here; the first entry with a matching productId is handled and
        // the loop stops.
        List<PurchaseMasterData> purchaseDataList = MyDatabase.Instance.GetPurchaseMasterTable().SelectAll();

        foreach (var purchaseData in purchaseDataList)
        {
            if (purchaseData.productId.Equals(productId))
            {
                // JPY purchases use AddGoldToBuy with num and balance, while null or other codes
                // use AddGold with num only. Case does not matter, so "jpy" also matches.
                if (isoCurrencyCode != null && "JPY".Equals(isoCurrencyCode.ToUpper()))
                {
                    UserData.AddGoldToBuy(this, purchaseData.num, purchaseData.balance);
                }
                else
                {
                    UserData.AddGold(purchaseData.num);
                }
                // Saved once for both branches, before the header refresh.
                UserData.Save();

                // 左上のゴールドを更新する
                SetHeaderScLabel(UserData.GetHaveGold());

                SimpleDialogBuilder builder = new SimpleDialogBuilder();
                builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
                builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_FINISH_PURCHASE));
                builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
                builder.SetSingleButton(true);
                builder.Show(mBackground);

                break;
            }
        }
    }

    public void OnCancelPurchasing()
    {
        // Cancelling only closes the wait dialog; prices and rows are kept.
        mNoButtonDialog.Dismiss();
    }

    public void OnErrorPurchasing()
    {
        mNoButtonDialog.Dismiss();

        SimpleDialogBuilder builder = new SimpleDialogBuilder();
        builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
        builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_ERROR_PURCHASE));
        // OK starts ResetPurchaseInfo, which reloads the prices.
        builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), ResetPurchaseInfo);
        builder.SetSingleButton(true);
        builder.Show(mBackground);
    }

    private void ResetPurchaseInfo()
    {
        mIsResetPurchaseInfo = true;

        // Rows are cleared first because OnFinishGetPurchaseInfo adds every product again.
        ClearItemData(true);

        ShowNowConnectDialog();
        // Reuses the cached master list; mRetryCnt is not reset here, so the retry count from
        // earlier loads carries over.
        RequestGetPurchaseInfo();
    }
}

/*
 * Shows a quantity dialog for buying or selling one item. ItemShopDialogBuilder creates the dialog
 * from a prefab, attaches it to a parent and calls SetBase before SetDialog. The controller clamps
 * the chosen quantity to the range from 1 to maxNum and shows the total price for that quantity.
 * When OK is pressed, it passes the quantity to the listener.
 */
using System.Text;
using MyLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ItemShopDialogBuilder
{
    public ItemShopDialogController Show(GameObject parent,
                                          int itemId, string itemName, int basePrice, int maxNum,
                                          bool isBuy, bool isNormal, int itemKindFlg, ItemShopDialogEventListener listener)
    {
        // The prefab is loaded from a Resources path, so it must exist under that name.
        GameObject prefab = Resources.Load("Prefabs/ItemShopDialog") as GameObject;
        GameObject instance = GameObject.Instantiate(prefab);
        RectTransform t = instance.transform as RectTransform;
        // SetParent keeps the world position by default, which changes the local values. The
        // offsets, scale and position are therefore copied back from the prefab afterwards.
        t.SetParent(parent.transform);
        t.offsetMin = prefab.GetComponent<RectTransform>().offsetMin;
        t.offsetMax = prefab.GetComponent<RectTransform>().offsetMax;
        t.localScale = prefab.transform.localScale;
        t.localPosition = prefab.transform.localPosition;

        ItemShopDialogController controller = instance.GetComponent<ItemShopDialogController>();
        // SetBase comes first so that Dismiss in SetDialog's handlers has the instance to close.
        controller.SetBase(instance);
        controller.SetDialog(itemId, itemName, basePrice, maxNum, isBuy, isNormal, itemKindFlg, listener);
        return controller;
    }
}
public class ItemShopDialogController : AbstractDialogController
{
    const int PLUS_BUTTON_ID = 0;
    const int MINUS_BUTTON_ID = 1;

    [SerializeField] Text mTitle;
    [SerializeField] Text mItemName;
    [SerializeField] Text mNumLabel;
    [SerializeField] Text mNum;
    [SerializeField] Text mPriceLabel;
    [SerializeField] Text mPrice;
    [SerializeField] Button mPlusButton;
    [SerializeField] Button mMinusButton;
    [SerializeField] Button mPlusFiveButton;
    [SerializeField] Button mMinusFiveButton;
    [SerializeField] Button mPositiveButton;
    [SerializeField] Button mNegativeButton;

    int mBasePrice;

    int mMaxNum;
    /// <summary>
    /// Quantity always starts at 1, so the first price shown is basePrice.
    /// </summary>
    int mSelectedNum = 1;

    public virtual void SetDialog(int itemId, string itemName, int basePrice, int maxNum,
                          bool isBuy, bool isNormal, int itemKindFlg, ItemShopDialogEventListener listener)
    {
        mBasePrice = basePrice;
        mMaxNum = maxNum;

        if (isBuy)
        {
            // A non-normal purchase is priced in SC. A normal purchase and every sale are priced
            // in EXP.
            if (!isNormal)
            {
                mPriceLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_NEED_SC);
            }
            else
            {
                mPriceLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_NEED_EXP);
            }
            mTitle.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_BUY_CONFIRM);
            mNumLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_BUY_NUM);
        }
        else
        {
            mTitle.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_SELL_CONFIRM);
            mNumLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_SELL_NUM);
            mPriceLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_GET_EXP);
        }
        mItemName.text = itemName;
        mNum.text = GetNumText(mSelectedNum, mMaxNum);
        mPrice.text = basePrice.ToString();

        // When maxNum equals 1, no handlers are added to the quantity buttons, so they do nothing.
        // Their interactable state stays as the prefab sets it.
        if (mMaxNum != mSelectedNum)
        {
            mPlusButton.interactable = true;
            mPlusFiveButton.interactable = true;

            mPlusButton.onClick.AddListener(() => { OnItemNumChange(PLUS_BUTTON_ID, 1); });
            mMinusButton.onClick.AddListener(() => { OnItemNumChange(MINUS_BUTTON_ID, 1); });

            mPlusFiveButton.onClick.AddListener(() => { OnItemNumChange(PLUS_BUTTON_ID, 5); });
            mMinusFiveButton.onClick.AddListener(() => { OnItemNumChange(MINUS_BUTTON_ID, 5); });
        }

        mPositiveButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK);
        mPositiveButton.onClick.AddListener(() =>
                                           {
                                               Dismiss();
                                               // The lambda reads mSelectedNum when OK is clicked,
                                               // so it sends the final chosen quantity, not the
                                               // starting 1.
                                               listener.OnItemShopTransaction(itemId, isBuy, mSelectedNum, itemKindFlg);
                                           });

        mNegativeButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_CANCEL);
        mNegativeButton.onClick.AddListener(() =>
                                                {
                                                    BgmManager.PlaySound(MyLib.Define.SOUND_CANCEL);
                                                    Dismiss();
                                                });
    }

    /// <summary>
    /// Adds or subtracts num and clamps the result. For example, with max 7 and a current 4, +5
    /// gives 9, which is clamped to 7 and disables both plus buttons. Any change in one direction
    /// re-enables the buttons for the other direction.
    /// </summary>
    void OnItemNumChange(int id, int num)
    {
        BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);
        switch (id)
        {
          case PLUS_BUTTON_ID:
            mSelectedNum += num;
            if (mSelectedNum >= mMaxNum)
            {
                mSelectedNum = mMaxNum;
                mPlusButton.interactable = false;
                mPlusFiveButton.interactable = false;

            }
            mMinusButton.interactable = true;
            mMinusFiveButton.interactable = true;
            break;
          case MINUS_BUTTON_ID:
            mSelectedNum -= num;
            if (mSelectedNum <= 1)
            {
                mSelectedNum = 1;
                mMinusButton.interactable = false;
                mMinusFiveButton.interactable = false;
            }
            mPlusButton.interactable = true;
            mPlusFiveButton.interactable = true;
            break;
          default:
            break;
        }
        mNum.text = GetNumText(mSelectedNum, mMaxNum);
        // The total is basePrice times the quantity, for example 3 items at 120 show 360.
        mPrice.text = (mBasePrice * mSelectedNum).ToString();
    }
    /// <summary>
    /// Formats the quantity as "selected (max)", for example "3 (7)".
    /// </summary>
    string GetNumText(int selectedNum, int maxNum)
    {
        return new StringBuilder().Append(selectedNum).Append(" (").Append(maxNum).Append(")").ToString();
    }
}

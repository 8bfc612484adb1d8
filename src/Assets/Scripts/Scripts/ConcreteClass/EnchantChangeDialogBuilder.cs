/*
 * Gathers the item data, rank, kind and listener for the enchant change dialog, then Show
 * instantiates the dialog prefab under a parent and hands those values to its controller. The
 * setters must be called before Show, because Show reads the stored fields at that moment. After
 * reparenting, the offsets, scale and position are copied from the prefab so the dialog keeps the
 * prefab's layout.
 */
using UnityEngine;
using MyLib;

public class EnchantChangeDialogBuilder
{
    public EnchantChangeDialogController Show(GameObject parent)
    {
        GameObject prefab = Resources.Load("Prefabs/EnchantChangeDialog") as GameObject;
        GameObject obj = GameObject.Instantiate(prefab);

        RectTransform rt = obj.transform as RectTransform;
        rt.SetParent(parent.transform);
        rt.offsetMin = prefab.GetComponent<RectTransform>().offsetMin;
        rt.offsetMax = prefab.GetComponent<RectTransform>().offsetMax;
        rt.localScale = prefab.transform.localScale;
        rt.localPosition = prefab.transform.localPosition;

        EnchantChangeDialogController controller = obj.GetComponent<EnchantChangeDialogController>();
        // Passes the clone itself as the dialog base together with the values stored by the
        // setters.
        controller.SetDialog(obj,
                             mData, mRank, mKind, mListener);

        return controller;

    }

    public void SetItemCaptureData(ItemCaptureData data, int rank, int kind)
    {
        mData = data;
        mRank = rank;
        mKind = kind;
    }

    public void SetEventListener(EnchantChangeDialogEventListener listener)
    {
        mListener = listener;
    }

    private ItemCaptureData mData;
    private int mRank;
    private int mKind;

    private EnchantChangeDialogEventListener mListener;
}

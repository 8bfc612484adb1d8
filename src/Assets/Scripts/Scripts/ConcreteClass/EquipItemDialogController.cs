/*
 * Dialog showing the equipped items: each entry of the given list fills the label panel at the
 * same index in mPartsList, and the close button plays a sound and dismisses the dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using MyLib;
using UnityEngine.UI;
using UnityEngine.Events;

public class EquipItemDialogController : AbstractDialogController
{
    [SerializeField]
    private Button mCloseButton;
    [SerializeField]
    private List<GameObject> mPartsList;

    private List<EquipItemDialogPartsLabelController> mPartsControllerList = new List<EquipItemDialogPartsLabelController>();

    void Start()
    {
        mCloseButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_CLOSE);
        mCloseButton.onClick.AddListener(() =>
        {
            BgmManager.PlaySound(Define.SOUND_BUTTON);
            Dismiss();
        });
    }

    public void SetEquipItemInfoList(List<EquipItemInfo> list)
    {
        // Rebuilt on every call so index i of the info list always matches mPartsList[i]; the list
        // must not be longer than mPartsList.
        mPartsControllerList.Clear();
        foreach (GameObject parts in mPartsList)
        {
            mPartsControllerList.Add(parts.GetComponent<EquipItemDialogPartsLabelController>());
        }

        MyDatabase db = MyDatabase.Instance;
        ItemMasterTable itemTable = db.GetItemMasterTable();
        ItemSpecMasterTable specTable = db.GetItemSpecMasterTable();
        TextMasterTable textTable = db.GetTextMasterTable();

        for (int i = 0; i < list.Count; i++)
        {
            EquipItemInfo info = list[i];
            // Master id 0 is an empty slot, and its panel is left as it was.
            if (info.mMasterId != 0)
            {
                ItemMasterData data = itemTable.SelectFromPrimaryKey(info.mMasterId);
                // The spec row is looked up by both item id and item level, and it supplies the
                // stat values the panel shows.
                ItemSpecMasterData spec = specTable.SelectFromItemIdAndItemLevel(info.mMasterId, info.mLevel);

                EquipItemDialogPartsLabelController cont = mPartsControllerList[i];
                cont.SetItemStatus(TextManager.Get(textTable.SelectFromPrimaryKey(data.nameId).define),
                                   spec, data.rank,
                                   StringUtil.ParseNumsArrayStringToIntList(info.mEnchantIds), StringUtil.ParseNumsArrayStringToIntList(info.mEnchantLevels));
            }
        }
    }
}

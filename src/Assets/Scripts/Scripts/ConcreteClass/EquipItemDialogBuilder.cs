/*
 * Builds the equipment dialog: Show instantiates the prefab under a parent, copies the prefab's
 * offsets, scale and position onto the clone, sets the clone as the dialog base and passes on the
 * list stored by SetEquipItemInfoList. That list must be set before Show.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipItemDialogBuilder
{
    public EquipItemDialogController Show(GameObject parent)
    {
        GameObject prefab = Resources.Load("Prefabs/EquipItemDialog") as GameObject;
        GameObject obj = GameObject.Instantiate(prefab);

        RectTransform rt = obj.transform as RectTransform;
        rt.SetParent(parent.transform);
        rt.offsetMin = prefab.GetComponent<RectTransform>().offsetMin;
        rt.offsetMax = prefab.GetComponent<RectTransform>().offsetMax;
        rt.localScale = prefab.transform.localScale;
        rt.localPosition = prefab.transform.localPosition;

        EquipItemDialogController controller = obj.GetComponent<EquipItemDialogController>();
        controller.SetBase(obj);
        // The stored list is passed on unchanged, so a missing call to the setter leaves it null
        // here.
        controller.SetEquipItemInfoList(mList);

        return controller;
    }

    public void SetEquipItemInfoList(List<EquipItemInfo> list)
    {
        mList = list;
    }

    private List<EquipItemInfo> mList;
}

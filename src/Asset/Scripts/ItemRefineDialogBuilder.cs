/*
 * Stateless builder for the item refine dialog. Show instantiates the ItemRefineDialog prefab and
 * copies the prefab's offsets, scale and local position back after SetParent, which keeps world
 * position by default. It then passes the selected item id, the two refine item ids and the
 * listener to the controller in one SetDialog call.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

public class ItemRefineDialogBuilder
{
    public ItemRefineDialogController Show (GameObject parent, int selectedItemId, int refineStoneItemId, int refineOilItemId, ItemRefineDialogEventListener listener){
        var _prefab = Resources.Load("Prefabs/ItemRefineDialog") as GameObject;
        var _dialog = UnityEngine.Object.Instantiate(_prefab) as GameObject;
        var _transform = _dialog.transform as RectTransform;
        _transform.SetParent(parent.transform);
        
        _transform.offsetMin = _prefab.GetComponent<RectTransform>().offsetMin;
        _transform.offsetMax = _prefab.GetComponent<RectTransform>().offsetMax;
        _transform.localScale = _prefab.transform.localScale;
		_transform.localPosition = _prefab.transform.localPosition;
        
        var _controller = _dialog.GetComponent<ItemRefineDialogController>();
        _controller.SetBase(_dialog);
        _controller.SetDialog(selectedItemId, refineStoneItemId, refineOilItemId, listener);
        
        return _controller;
    }
}

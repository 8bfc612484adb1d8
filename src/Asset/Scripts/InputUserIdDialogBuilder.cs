/*
 * Builder for the three-part user id dialog. Only button texts, sounds and click actions can be
 * set, because the controller sets its own title. Show instantiates the InputUserIdDialog prefab,
 * restores the prefab's layout after reparenting, and passes both buttons to the controller.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using MyLib;

public class InputUserIdDialogBuilder
{
    private string mPositiveButtonText = null;
    private string mPositiveButtonSound = Define.SOUND_BUTTON;
    /// <summary>
    /// Actions start as empty lambdas and the two-argument setters ignore null, so the controller
    /// never receives a null action.
    /// </summary>
    private UnityAction mPositiveButtonClickEvent = () => {};
    private string mNegativeButtonText = null;
    /// <summary>
    /// These defaults apply when only the two-argument setters are called. The three-argument
    /// setters overwrite them, even with null.
    /// </summary>
    private string mNegativeButtonSound = Define.SOUND_CANCEL;
    private UnityAction mNegativeButtonClickEvent = () => {};


    
    public InputUserIdDialogController Show (GameObject parent){
        var _prefab = Resources.Load("Prefabs/InputUserIdDialog") as GameObject;
        var _dialog = UnityEngine.Object.Instantiate(_prefab) as GameObject;
        var _transform = _dialog.transform as RectTransform;
        // SetParent keeps world position by default, which is why the offsets, scale and local
        // position are copied back below.
        _transform.SetParent(parent.transform);
        
        _transform.offsetMin = _prefab.GetComponent<RectTransform>().offsetMin;
        _transform.offsetMax = _prefab.GetComponent<RectTransform>().offsetMax;
        _transform.localScale = _prefab.transform.localScale;
		_transform.localPosition = _prefab.transform.localPosition;
        
        var _controller = _dialog.GetComponent<InputUserIdDialogController>();
        _controller.SetBase(_dialog);
        _controller.SetPositiveButton(mPositiveButtonText, mPositiveButtonSound, mPositiveButtonClickEvent);
        _controller.SetNegativeButton(mNegativeButtonText, mNegativeButtonSound, mNegativeButtonClickEvent);
        
        return _controller;
    }
    
    public void SetPositiveButton(string text, UnityAction clickEvent){
        mPositiveButtonText = text;
        if (clickEvent != null) {
            mPositiveButtonClickEvent = clickEvent;
        }
    }
    
    public void SetNegativeButton(string text, UnityAction clickEvent)
    {
        mNegativeButtonText = text;
        if (clickEvent != null) {
            mNegativeButtonClickEvent = clickEvent;
        }
    }
    
    public void SetPositiveButton(string text, string soundName, UnityAction clickEvent){
        mPositiveButtonSound = soundName;
        SetPositiveButton(text, clickEvent);
    }
    
	public void SetNegativeButton(string text, string soundName, UnityAction clickEvent)
    {
        mNegativeButtonSound = soundName;
        SetNegativeButton(text, clickEvent);
    }
}

/*
 * Collects settings for a text-input dialog through setters, then Show loads the dialog prefab,
 * puts it under a parent object and hands every stored value to its InputTextDialogController.
 * Setters can be called in any order before Show, and each Show call makes a new dialog from the
 * same settings. Values never set reach the controller as field defaults: zero height, null
 * strings, the first content type.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using MyLib;

public class InputTextDialogBuilder
{
    private int mHeight;
    private string mTitle;
    private string mMessage;
    private string mDefaultText;
    private string mPositiveButtonText;
    private string mNegativeButtonText;
    /// <summary>
    /// These default sounds change only through the three-argument button setters.
    /// </summary>
    private string mPositiveButtonSound = Define.SOUND_BUTTON;
    private string mNegativeButtonSound = Define.SOUND_CANCEL;
    private bool mIsSingle;
    private string mProhibitedInputText;
    private InputField.ContentType mContentType;
    /// <summary>
    /// No-op handlers mean the controller always gets a non-null click event, even if no setter
    /// supplied one.
    /// </summary>
    private UnityAction mPositiveButtonClickEvent = () => {};
    private UnityAction mNegativeButtonClickEvent = () => {};
    


    public InputTextDialogController Show (GameObject parent){
        var _prefab = Resources.Load("Prefabs/InputTextDialog") as GameObject;
        var _dialog = UnityEngine.Object.Instantiate(_prefab) as GameObject;
        var _transform = _dialog.transform as RectTransform;
        // SetParent with one argument keeps the world position, so the steps below copy the
        // prefab's offsets, scale and local position back to lay the dialog out as authored inside
        // the parent.
        _transform.SetParent(parent.transform);
        
        _transform.offsetMin = _prefab.GetComponent<RectTransform>().offsetMin;
        _transform.offsetMax = _prefab.GetComponent<RectTransform>().offsetMax;
        _transform.localScale = _prefab.transform.localScale;
		_transform.localPosition = _prefab.transform.localPosition;
        
        // The returned controller lets callers adjust the dialog after it is shown.
        var _controller = _dialog.GetComponent<InputTextDialogController>();
        _controller.SetBase(_dialog);
        _controller.SetHeight(mHeight);
        _controller.SetTitle(mTitle);
        _controller.SetMessage(mMessage);
        _controller.SetContentType(mContentType);
        _controller.SetProhibitedInputText(mProhibitedInputText);
        _controller.SetDefaultInputText(mDefaultText);
        _controller.SetSingleButton(mIsSingle);
        _controller.SetPositiveButton(mPositiveButtonText, mPositiveButtonSound, mPositiveButtonClickEvent);
        _controller.SetNegativeButton(mNegativeButtonText, mNegativeButtonSound, mNegativeButtonClickEvent);
        
        return _controller;
    }
    
    public void SetHeight(int height)
    {
        mHeight = height;
    }
    
    public void SetTitle(string title){
        mTitle = title;
    }
    
    public void SetMessage(string message){
        mMessage = message;
    }
    
    public void SetDefaultInputText(string text){
        this.mDefaultText = text;
    }
    
    public void SetPositiveButton(string text, UnityAction clickEvent){
        mPositiveButtonText = text;
        // A null clickEvent keeps the previous handler, which is the no-op unless set earlier.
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
        // The sound is stored without a null check, unlike the click event.
        mPositiveButtonSound = soundName;
        SetPositiveButton(text, clickEvent);
    }
    
	public void SetNegativeButton(string text, string soundName, UnityAction clickEvent)
    {
        mNegativeButtonSound = soundName;
        SetNegativeButton(text, clickEvent);
    }

    public void SetSingleButton(bool isSingle)
    {
        mIsSingle = isSingle;
    }
    
    public void SetContentType(InputField.ContentType type){
        mContentType = type;
    }
    
    public void SetProhibitedInputText(string text)
    {
        mProhibitedInputText = text;
    }
}

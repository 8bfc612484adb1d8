/*
 * Collects a title, image bytes, button texts, click actions and single-button mode; Show then
 * builds the dialog from the ImageDialog prefab and pushes every setting into its
 * ImageDialogController. Click actions start as empty lambdas, and passing null keeps the current
 * one, so the controller never receives a null action.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using MyLib;

public class ImageDialogBuilder
{
    private string mTitle = null;
    private byte[] mImage = null;
    private string mPositiveButtonText = null;
    private UnityAction mImageClickEvent = () => {};
    private UnityAction mPositiveButtonClickEvent = () => {};
    private string mNegativeButtonText = null;
    private UnityAction mNegativeButtonClickEvent = () => {};
    private bool mIsSingle;


    
    public ImageDialogController Show (GameObject parent){
        var _prefab = Resources.Load("Prefabs/ImageDialog") as GameObject;
        var _dialog = UnityEngine.Object.Instantiate(_prefab) as GameObject;
        var _transform = _dialog.transform as RectTransform;
        // SetParent keeps world position by default, so the prefab's offsets, scale and local
        // position are copied back afterwards to restore its layout under the new parent.
        _transform.SetParent(parent.transform);
        
        _transform.offsetMin = _prefab.GetComponent<RectTransform>().offsetMin;
        _transform.offsetMax = _prefab.GetComponent<RectTransform>().offsetMax;
        _transform.localScale = _prefab.transform.localScale;
		_transform.localPosition = _prefab.transform.localPosition;
        
        var _controller = _dialog.GetComponent<ImageDialogController>();
        _controller.SetBase(_dialog);
        _controller.SetTitle(mTitle);
        _controller.SetImage(mImage, mImageClickEvent);
        _controller.SetSingleButton(mIsSingle);
        // The positive button gets no sound name, while the negative one uses Define.SOUND_CANCEL.
        _controller.SetPositiveButton(mPositiveButtonText, null, mPositiveButtonClickEvent);
        _controller.SetNegativeButton(mNegativeButtonText, Define.SOUND_CANCEL, mNegativeButtonClickEvent);
        
        return _controller;
    }
    
    public void SetTitle(string title){
        mTitle = title;
    }

    public void SetImage(byte[] image, UnityAction clickEvent)
    {
        mImage = image;
        if (clickEvent != null) {
            mImageClickEvent = clickEvent;
        }
    }
    
    public void SetPositiveButton(string text, UnityAction clickEvent){
        mPositiveButtonText = text;
        if (clickEvent != null) {
            mPositiveButtonClickEvent = clickEvent;
        }
    }
    
    public void SetNegativeeButton(string text, UnityAction clickEvent)
    {
        mNegativeButtonText = text;
        if (clickEvent != null) {
            mNegativeButtonClickEvent = clickEvent;
        }
    }
    
    public void SetSingleButton(bool isSingle)
    {
        mIsSingle = isSingle;
    }
}

/*
 * Dialog that takes a user id in three fields of 4, 4 and 3 characters and returns them joined
 * with hyphens. Each field's change handler records whether that field has exactly its length. The
 * positive button is enabled only when all three records are true.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using MyLib;

public class InputUserIdDialogController : SimpleDialogController
{
    [SerializeField] private InputField mInputField1;
    [SerializeField] private InputField mInputField2;
    [SerializeField] private InputField mInputField3;
    private bool[] mInputFlgs = new bool[3];
    


    protected override void Start()
    {
        base.Start();
        SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_INPUT_USER_ID));
        
        mInputField1.onValueChanged.AddListener((string value) => {
            OnInputFieldValueChanged(0, value, 4);
        });
        mInputField2.onValueChanged.AddListener((string value) => {
            OnInputFieldValueChanged(1, value, 4);
        });
        mInputField3.onValueChanged.AddListener((string value) => {
            OnInputFieldValueChanged(2, value, 3);
        });
    }
    
    private void OnInputFieldValueChanged(int id, string value, int len)
    {
        var _enabled = false;
        // Example: with "abcd" and "efgh" filled, typing the third field's third character sets
        // its flag and enables the button. Deleting any character clears that field's flag and
        // disables the button again.
        if (!string.IsNullOrEmpty(value) && value.Length == len){
            mInputFlgs[id] = true;
            _enabled = true;
            foreach (var flg in mInputFlgs){
                if (!flg){
                    _enabled = false;
                    break;
                }
            }
        } else {
            mInputFlgs[id] = false;
        }
        
        SetPositiveButtonInteractable(_enabled);
    }
    
    protected override int GetMinHeight()
    {
        return 320;
    }
    
	public string GetInputText()
    {
        var _userIdText1 = (new Regex("[\\s　]+$")).Replace(mInputField1.text, string.Empty);
        var _userIdText2 = (new Regex("[\\s　]+$")).Replace(mInputField2.text, string.Empty);
        var _userIdText3 = (new Regex("[\\s　]+$")).Replace(mInputField3.text, string.Empty);
        // Trailing whitespace is trimmed from each field first, giving for example
        // "abcd-efgh-ijk".
        return string.Format("{0}-{1}-{2}", _userIdText1, _userIdText2, _userIdText3);
	}
}

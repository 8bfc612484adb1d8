/*
 * Simple dialog with one input field. Its positive button is enabled only while the text is
 * non-empty and differs from the prohibited text. The check runs on each edit after Start, and
 * once when the default text is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InputTextDialogController : SimpleDialogController
{
    [SerializeField] private InputField mInputField;
    private string mProhibitedInputText;
    


    protected override void Start()
    {
        base.Start();
        mInputField.onValueChanged.AddListener(OnInputFieldValueChanged);
    }
    
    public void SetContentType(InputField.ContentType type)
    {
        if (type == InputField.ContentType.Name){ // 半角英数字入力
            mInputField.contentType = InputField.ContentType.Standard;
            // Typed characters that fail char.IsLetterOrDigit are replaced by '\0', which
            // InputField drops. The handler is added with +=, so each call adds another handler.
            mInputField.onValidateInput += delegate(string input, int charIndex, char addedChar) {
                if (char.IsLetterOrDigit(addedChar)){
                    return addedChar;
                } else {
                    return '\0';
                }
            };
        } else {
            mInputField.contentType = type;
        }
    }
    
    private void OnInputFieldValueChanged(string value)
    {
        SetPositiveButtonInteractable(CheckText(value));
    }
    
    protected override int GetMinHeight()
    {
        return 350;
    }
    
	public void SetDefaultInputText(string text)
    {
        mInputField.text = text;
        SetPositiveButtonInteractable(CheckText(text));
	}

    private bool CheckText(string text){
        return !string.IsNullOrEmpty(text) && !text.Equals(mProhibitedInputText);
    }
    
    public string GetInputText()
    {
        return (new System.Text.RegularExpressions.Regex("[\\s　]+$")).Replace(mInputField.text, string.Empty);
    }
    
    public void SetProhibitedInputText(string text)
    {
        this.mProhibitedInputText = text;
    }
}

using System.Collections;
using MyLib;
using UnityEngine;
using System;
using System.Text;
using UnityEngine.UI;

/// <summary>
/// 休憩中のイベント用抽象クラス
/// </summary>
public abstract class AbstractQuestRestEvent
   : QuestRestEventListener, ListDialogEventListener {

    /// <summary>
    /// Every print coroutine waits this long after putting its line, so log lines appear one at a
    /// time rather than all in one frame.
    /// </summary>
    private static readonly float MESSAGE_WAIT = 0.5f;
    
    /// <summary>
    /// All On* and GetBackground calls forward here, so SetEventListner must be called before the
    /// event starts or they throw NullReferenceException.
    /// </summary>
    private QuestRestEventListener mListener;

    private string[] mListItemArray;

    /// <summary>
    /// Null means no command has been chosen yet. ShowCommandDialog polls this field until it
    /// becomes non-null.
    /// </summary>
    private string mInputCommand;

    public void SetEventListner(QuestRestEventListener listener) {
        mListener = listener;
    }

    /// <summary>
    /// The coroutine runs on the given MonoBehaviour, so it stops if that object is destroyed or
    /// disabled.
    /// </summary>
    public void StartCoroutine(MonoBehaviour mono, RestInfo info) {
        mono.StartCoroutine(MainCoroutine(info));
    }

    /// <summary>
    /// メイン処理
    /// </summary>
    /// <returns>The coroutine.</returns>
    protected abstract IEnumerator MainCoroutine(RestInfo info);
    
    /// <summary>
    /// キャラクターのセリフをログに流す
    /// </summary>
    /// <returns>The character log.</returns>
    /// <param name="name">Name.</param>
    /// <param name="text">Text.</param>
    protected IEnumerator PrintCharacterLog(string name, string text) {

       // The line has the form name + Define._2BYTE_COLON + text, with no colouring.
       StringBuilder sb = new StringBuilder ();
        sb.Append(name);
        sb.Append(Define._2BYTE_COLON);
        sb.Append(text);

        OnPutLog(sb.ToString());

        yield return new WaitForSeconds(MESSAGE_WAIT);
    }

    private IEnumerator PrintCommandLog(string text) {

       StringBuilder sb = new StringBuilder ();
        // Command lines are wrapped in a yellow rich-text tag, and system lines below in red.
        sb.Append("<color=yellow>");
        sb.Append(TextManager.Get(TextManager.KEY.LABEL_COMMAND));
        sb.Append(Define._2BYTE_COLON);
        sb.Append(text);
        sb.Append("</color>");

        OnPutLog(sb.ToString());

        yield return new WaitForSeconds(MESSAGE_WAIT);
    }

    /// <summary>
    /// ログにシステムメッセージを流す
    /// </summary>
    /// <returns>The system text.</returns>
    /// <param name="text">Text.</param>
    protected IEnumerator PrintSystemLog(string text) {

        StringBuilder sb = new StringBuilder ();
         sb.Append("<color=red>");
         sb.Append(TextManager.Get(TextManager.KEY.LABEL_SYSTEM));
         sb.Append(Define._2BYTE_COLON);
         sb.Append(text);
         sb.Append("</color>");

         OnPutLog(sb.ToString());

        yield return new WaitForSeconds(MESSAGE_WAIT);
    }


    /// <summary>
    /// コマンド選択ウィンドウを表示する
    /// </summary>
    /// <returns>The command dialog.</returns>
    /// <param name="tag">Tag.</param>
    /// <param name="message">Message.</param>
    /// <param name="itemArray">Item array.</param>
    /// <param name="messageAreaHeight">Message area height.</param>
    protected IEnumerator ShowCommandDialog(int tag, string message, string[] itemArray, int messageAreaHeight) {

        // Cleared first so the wait loop below blocks until this dialog is answered and does not
        // pass on a choice left from an earlier dialog.
        mInputCommand = null;
        // Kept so the click handler can turn the clicked index back into the item text.
        mListItemArray = itemArray;

        ListDialogBuilder ldb = new ListDialogBuilder();
        ldb.SetTag(tag);
        ldb.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_SELECT_COMMAND));
        ldb.SetMessage(message, messageAreaHeight);
        ldb.SetListItemArray(itemArray);
        ldb.SetListDialogEventListener(this);
        ldb.SetCancelButton(string.Empty, false);

        ldb.Show(GetBackground());

        // Only an item click ends this wait. OnClickListDialogReturnButton leaves mInputCommand
        // untouched, so the return button does not end it.
        while (mInputCommand == null) {
            yield return null;
        }

        // 選択されたコマンドを表示
        yield return PrintCommandLog(mInputCommand);
    }


    /// <summary>
    /// 背景を取得する
    /// </summary>
    /// <returns>The background.</returns>
    public GameObject GetBackground() {
        return mListener.GetBackground();
    }


    /// <summary>
    /// ログを流す
    /// </summary>
    /// <param name="text">Text.</param>
    public void OnPutLog(string text) {
        mListener.OnPutLog(text);
    }


    /// <summary>
    /// 経験値を加算する
    /// </summary>
    /// <param name="exp">Exp.</param>
    public void OnAddExp(int exp) {
        mListener.OnAddExp(exp);
    }

    /// <summary>
    /// 拾得アイテムを加算する
    /// </summary>
    /// <param name="itemId">Item identifier.</param>
    /// <param name="level">level.</param>
    public void OnAddItem(int itemId, int level) {
        mListener.OnAddItem(itemId, level);
    }

    /// <summary>
    /// 襲撃リスクを上昇
    /// </summary>
    public void OnRaidRiskUp() {
        mListener.OnRaidRiskUp();
    }

    /// <summary>
    /// 休憩イベントが終了した
    /// </summary>
    /// <param name="info">Info.</param>
    public void OnFinishEvent(RestInfo info) {
        mListener.OnFinishEvent(info);
    }

    /// <summary>
    /// Raises the click list dialog item button event.
    /// </summary>
    /// <param name="tag">Tag.</param>
    /// <param name="index">Index.</param>
    public void OnClickListDialogItemButton(int tag, int index) {
        // 選択されたコマンドを記録
        OnSelectCommand(tag, index);

        // Runs after the subclass's OnSelectCommand. Assigning here releases the wait loop on its
        // next frame. The index must lie within mListItemArray. A null entry would keep the loop
        // waiting.
        mInputCommand = mListItemArray[index];
    }

    /// <summary>
    /// Raises the click list dialog return button event.
    /// </summary>
    /// <param name="tag">Tag.</param>
    public void OnClickListDialogReturnButton(int tag) {
        // 戻るを選択した時にはここを通過する
    }

    /// <summary>
    /// コマンド選択時の処理
    /// </summary>
    /// <param name="tag">Tag.</param>
    /// <param name="index">Index.</param>
    protected abstract void OnSelectCommand(int tag, int index);
}

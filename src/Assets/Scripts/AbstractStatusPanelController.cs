/*
 * Base for item detail views that show a name, a rank, a description and three switchable pages:
 * base stats, element resistances and status-ailment resistances. The page buttons set
 * mNowDispPanel and call DispPanelSwitch. SetStatusPanel, called by subclasses, reuses that index
 * so the chosen page stays open from one item to the next. Items of the "other" kind hide the
 * pages and their buttons and show only a use-effect text. After each fill, the scrollbar is shown
 * only when the description is at least as tall as the visible area.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractStatusPanelController : AbstractReturnButtonController
{
    [SerializeField]
    GameObject mStatusPanel;

    [SerializeField]
    GameObject mEResistPanel;

    [SerializeField]
    GameObject mAResistPanel;

    [SerializeField]
    Button mPageOneButton;

    [SerializeField]
    Button mPageTwoButton;

    [SerializeField]
    Button mPageThreeButton;

    [SerializeField]
    Text mItemName;

    [SerializeField]
    Text mHp;

    [SerializeField]
    Text mStr;

    [SerializeField]
    Text mVit;

    [SerializeField]
    Text mInt;

    [SerializeField]
    Text mAgi;

    [SerializeField]
    Text mDex;

    [SerializeField]
    Text mLuk;

    [SerializeField]
    Text mE1;

    [SerializeField]
    Text mE2;

    [SerializeField]
    Text mE3;

    [SerializeField]
    Text mE4;

    [SerializeField]
    Text mE5;

    [SerializeField]
    Text mE6;

    [SerializeField]
    Text mE7;

    [SerializeField]
    Text mA1;

    [SerializeField]
    Text mA2;

    [SerializeField]
    Text mA3;

    [SerializeField]
    Text mA4;

    [SerializeField]
    Text mA5;

    [SerializeField]
    Text mA6;

    [SerializeField]
    Text mA7;

    [SerializeField]
    Text mDescription;

    [SerializeField]
    protected GameObject mScrollView;

    [SerializeField]
    protected Scrollbar mScrollbar;

    [SerializeField]
    Text mDescriptionForOnlyUseItem;

    [SerializeField]
    Text mItemRank;

    // 3つのレジスト系情報パネルを、開いた状態にしておくために使用.
    // 0：通常ステータスパネル
    // 1：属性レジストパネル
    // 2：状態異常レジストパネル
    private int mNowDispPanel = 0;

    protected override void Start()
    {
        // Runs the base setup before the page buttons get their listeners.
        base.Start();

        // キャラクター情報パネルの切り替えボタンの登録
        mPageOneButton.onClick.AddListener(OnClickPageOneButton);
        mPageTwoButton.onClick.AddListener(OnClickPageTwoButton);
        mPageThreeButton.onClick.AddListener(OnClickPageThreeButton);
    }

    /**
     * キャラクター情報パネル切り替えボタン押下イベント
     * */
    private void OnClickPageOneButton()
    {
        // 効果音の再生
        BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

        // Stored so that SetStatusPanel opens this same page for the next item.
        mNowDispPanel = 0;
        DispPanelSwitch(mNowDispPanel);
    }

    private void OnClickPageTwoButton()
    {
        // 効果音の再生
        BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

        mNowDispPanel = 1;
        DispPanelSwitch(mNowDispPanel);
    }

    private void OnClickPageThreeButton()
    {
        // 効果音の再生
        BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

        mNowDispPanel = 2;
        DispPanelSwitch(mNowDispPanel);
    }

    /// <summary>
    /// Hides all three panels and shows the buttons, then turns on only the requested panel. Any
    /// other value, such as the -1 used for "other" items, leaves every panel hidden and hides the
    /// buttons as well.
    /// </summary>
    private void DispPanelSwitch(int panel)
    {
        mPageOneButton.gameObject.SetActive(true);
        mPageTwoButton.gameObject.SetActive(true);
        mPageThreeButton.gameObject.SetActive(true);
        mStatusPanel.SetActive(false);
        mEResistPanel.SetActive(false);
        mAResistPanel.SetActive(false);

        switch(panel)
        {
            case 0:
                mStatusPanel.SetActive(true);
                break;
            case 1:
                mEResistPanel.SetActive(true);
                break;
            case 2:
                mAResistPanel.SetActive(true);
                break;
            default:
                mPageOneButton.gameObject.SetActive(false);
                mPageTwoButton.gameObject.SetActive(false);
                mPageThreeButton.gameObject.SetActive(false);
                break;
        }
    }

    protected void SetStatusPanel(string name, string description, Status status, int itemKindFlg, int itemRank)
    {
        // If any argument is null, the method returns without touching the UI, so the previous
        // item stays on screen.
        if (name == null || description == null || status == null)
        {
            return;
        }

        mItemName.text = name;
        // Cleared first; it is filled again only for items that are not "other" and have a rank
        // above 0.
        mItemRank.text = string.Empty;

        if (itemKindFlg == MyLib.Define.DB_OTHER_ITEM_KIND_FLG)
        {
            // アイテム種別が「その他」の場合は、ステータスセクションを消して、使用効果テキスト欄を使用する
            this.mDescription.text = string.Empty;

            this.mDescription.gameObject.SetActive(false);
            this.mDescriptionForOnlyUseItem.gameObject.SetActive(true);

            // -1 falls into the default case of DispPanelSwitch; the stat texts are not updated
            // because they are hidden.
            this.DispPanelSwitch(-1);

            mDescriptionForOnlyUseItem.text = description;
        }
        else
        {
            this.mDescription.gameObject.SetActive(true);
            this.mDescriptionForOnlyUseItem.gameObject.SetActive(false);

            // Reopens whichever page the user last picked, which is page 0 at first.
            this.DispPanelSwitch(mNowDispPanel);

            mDescription.text = description;
            mHp.text = status.hp.ToString();
            mStr.text = status.str.ToString();
            mVit.text = status.vit.ToString();
            mInt.text = status.intl.ToString();
            mAgi.text = status.agi.ToString();
            mDex.text = status.dex.ToString();
            mLuk.text = status.luk.ToString();
            mE1.text = status.fireRes.ToString();
            mE2.text = status.waterRes.ToString();
            mE3.text = status.thunderRes.ToString();
            mE4.text = status.windRes.ToString();
            mE5.text = status.earthRes.ToString();
            mE6.text = status.lightRes.ToString();
            mE7.text = status.darkRes.ToString();
            mA1.text = status.poisonRes.ToString();
            mA2.text = status.paralysisRes.ToString();
            mA3.text = status.blindRes.ToString();
            mA4.text = status.sleepRes.ToString();
            mA5.text = status.panicRes.ToString();
            mA6.text = status.silentRes.ToString();
            mA7.text = status.deathRes.ToString();

            if (itemRank > 0)
            {
                // The rank label followed by the number, so rank 3 shows the label and then 3.
                this.mItemRank.text =
                    MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_RANK) + itemRank;
            }
        }

        // スクロールバーの表示、非表示を切り替える。
        float scrollAreaHeight = GetScrollAreaHeight();
        // Example: if the scroll view's sizeDelta.y is -100, the area is 305, and the bar shows
        // when the description's preferred height is 305 or more. An area of 0 or less never
        // scrolls. The height is measured on mDescription even for "other" items.
        bool canScroll = scrollAreaHeight > 0 && scrollAreaHeight <= mDescription.preferredHeight;
        mScrollbar.gameObject.SetActive(canScroll);
        // The bar position is reset each time a new item is shown.
        mScrollbar.value = 1;

        // スクロールバーのスクロール範囲を広げる
        if (canScroll)
        {
            // The line is added after preferredHeight was read, so it has no effect on canScroll.
            mDescription.text += "\n";
        }
    }

    /**
     * スクロールの表示領域の高さを取得する。
     * @return スクロールの表示領域の高さ。
     */
    private float GetScrollAreaHeight()
    {
        // Adds the fixed 405 to the view's sizeDelta.y, which is negative when the view is
        // stretched smaller than its anchors.
        return GetHeight() + mScrollView.GetComponent<RectTransform>().sizeDelta.y;
    }

    /**
     * スクロール内で表示される部分の高さを返す。
     */
    private float GetHeight()
    {
        // A constant height; it is not read from any layout.
        return 405;
    }
}

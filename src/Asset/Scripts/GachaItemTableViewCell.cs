/*
 * Table cell that copies one GachaItemTableData into its icon, cover, title, value and unit
 * widgets, and runs that row's click action when the base class reports a click.
 */
using MyLib;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;



[RequireComponent(typeof(Button))]
public class GachaItemTableViewCell : TableViewCell<GachaItemTableData>
{
    [SerializeField] private Image mIcon;
    [SerializeField] private Image mIconCover;
    [SerializeField] private Text mTitle;
    [SerializeField] private Text mValue;
    [SerializeField] private Text mUnit;
    public UnityAction mClickEvent;



    public override void UpdateContent(GachaItemTableData itemData)
    {
        mIcon.sprite = ResourceManager.GetTreasureBoxIcon(itemData.mIconId);
        mIconCover.gameObject.SetActive(itemData.mIconCoverFlg > 0);
        mTitle.text = itemData.mTitle;
        mValue.text = itemData.mValue.ToString();
        // A mValueFlg of 0 shows Define.LAVEL_EXP, and any other value shows Define.LAVEL_SC.
        mUnit.text = (itemData.mValueFlg == 0 ? Define.LAVEL_EXP: Define.LAVEL_SC);
        mClickEvent = itemData.mClickEvent;
    }
    
	protected override void OnClickInvoke(){
        // Clicking a row built without a click action does nothing.
        if (mClickEvent != null) {
            mClickEvent();
        }
    }
}

/*
 * Fills one equipment panel with the item's name, rank, main stats and enchants. Only the non-zero
 * stats among the seven are listed, in two parallel columns for labels and values, each entry
 * ending in Define.ENTER. Enchant slots 0 to 2 go to the first sub-status text and slots 3 to 5 to
 * the second, with each slot taking a title line and a value line.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Collections.Generic;
using MyLib;

public class EquipItemDialogPartsLabelController : MonoBehaviour {

    [SerializeField]
    private Text mName;
    [SerializeField]
    private Text mRank;
    [SerializeField]
    private Text mMainStatus;
    [SerializeField]
    private Text mMainStatusLabel;
    [SerializeField]
    private Text mSubStatus1;
    [SerializeField]
    private Text mSubStatus2;

    public void SetItemStatus(string name, Status status, int itemRank, List<int> enchantIds, List<int> enchantLevels)
    {
        mName.text = name;
        mRank.text = TextManager.Get(TextManager.KEY.LABEL_RANK) + itemRank;

        StringBuilder labelSb = new StringBuilder();
        StringBuilder valueSb = new StringBuilder();

        // Keys and values share one order, so index i pairs a stat label with its value.
        TextManager.KEY[] keys = new TextManager.KEY[]{
            TextManager.KEY.LABEL_HP, TextManager.KEY.LABEL_STR, TextManager.KEY.LABEL_VIT, TextManager.KEY.LABEL_INT, 
            TextManager.KEY.LABEL_AGI, TextManager.KEY.LABEL_DEX, TextManager.KEY.LABEL_LUK
        };

        int[] values = new int[]{
            status.hp, status.str, status.vit, status.intl, 
            status.agi, status.dex, status.luk
        };

        for (int i = 0; i < values.Length; i++)
        {
            int value = values[i];
            // Zero stats are skipped in both columns so the lines stay aligned; hp 120, str 0 and
            // vit 5 give the two lines HP and VIT.
            if (value != 0)
            {
                labelSb.Append(TextManager.Get(keys[i]));
                labelSb.Append(Define.ENTER);

                valueSb.Append(ItemSpecWindowController.GetStatusValueString(value));
                valueSb.Append(Define.ENTER);
            }
        }

        mMainStatusLabel.text = labelSb.ToString();
        mMainStatus.text = valueSb.ToString();

        SetEnchantText(enchantIds, enchantLevels);
    }

    private void SetEnchantText(List<int> enchantIds, List<int> enchantLevels)
    {
        MyDatabase db = MyDatabase.Instance;
        EnchantMasterTable enchantTable = db.GetEnchantMasterTable();
        TextMasterTable textTable = db.GetTextMasterTable();

        StringBuilder enchant1 = new StringBuilder();
        StringBuilder enchant2 = new StringBuilder();
        // Maps a slot index to its builder, so at most six enchant slots fit; a seventh would
        // index past the array.
        StringBuilder[] enchantSbArray = new StringBuilder[]{
            enchant1, enchant1, enchant1, enchant2, enchant2, enchant2
        };
        Text[] texts = new Text[]{
            mSubStatus1, mSubStatus1, mSubStatus1, mSubStatus2, mSubStatus2, mSubStatus2
        };
        
        for(int i = 0; i < enchantIds.Count; i++){
            int id = enchantIds[i];
            // The level list is read by the same index as the id list and must have at least as
            // many entries.
            int level = enchantLevels[i];

            string title;
            string value;

            // Ids of 0 or less show a hyphen and an empty value line, so every slot still adds two
            // lines and the slots below keep their positions.
            if(id > 0){
                title = TextManager.Get(textTable.SelectFromPrimaryKey(enchantTable.SelectFromPrimaryKey(id).nameId).define);
                value = ResourceManager.GetEnchantPointText(id, level);
            }else{
                title = Define.HYPHEN;
                value = string.Empty;
            }

            enchantSbArray[i].Append(title);
            enchantSbArray[i].Append(Define.ENTER);
            enchantSbArray[i].Append(value);
            enchantSbArray[i].Append(Define.ENTER);
        }

        mSubStatus1.text = enchant1.ToString();
        mSubStatus2.text = enchant2.ToString();
    }

}

/*
 * Turns skill spec ids into display values. GetTargetText maps a target id to a localized label
 * through TextManager, and the icon methods forward to ResourceManager, with the element and
 * add-state lookups returning null for ids below 1.
 */
using UnityEngine;

/// <summary>
/// スキルスペック表示用のユーティリティ
/// </summary>
public static class SkillSpecUtil
{
    /// <summary>
    /// 攻撃対象のテキストを取得する
    /// </summary>
    public static string GetTargetText( int targetId )
    {
        MyLib.TextManager.KEY key;
        switch ( targetId )
        {
            // 単体
            case 1:
            // Ids 1 to 4 share one label, as do 201 and 202 below, while each of the other listed
            // ids has a label of its own.
            case 2:
            case 3:
            case 4:
                key = MyLib.TextManager.KEY.LABEL_TARGET_TEXT_1;
                break;
            case 5:
                key = MyLib.TextManager.KEY.LABEL_TARGET_TEXT_5;
                break;
            case 6:
                key = MyLib.TextManager.KEY.LABEL_TARGET_TEXT_6;
                break;
            case 7:
                key = MyLib.TextManager.KEY.LABEL_TARGET_TEXT_7;
                break;
            case 8:
                key = MyLib.TextManager.KEY.LABEL_TARGET_TEXT_8;
                break;
            case 102:
                key = MyLib.TextManager.KEY.LABEL_TARGET_TEXT_102;
                break;
            // 味方単体
            case 201:
            case 202:
                key = MyLib.TextManager.KEY.LABEL_TARGET_TEXT_201;
                break;
            case 203:
                key = MyLib.TextManager.KEY.LABEL_TARGET_TEXT_203;
                break;
            case 204:
                key = MyLib.TextManager.KEY.LABEL_TARGET_TEXT_204;
                break;
            // 999 has its own label, although TargetId declares no such value.
            case 999:
                key = MyLib.TextManager.KEY.LABEL_TARGET_TEXT_999;
                break;
            // Any unlisted id returns Define.HYPHEN as it is, with no TextManager lookup.
            default:
                return MyLib.Define.HYPHEN;
        }
        return MyLib.TextManager.Get( key );
    }

    /// <summary>
    /// 種別（物理・魔法・回復）のアイコンを取得する
    /// </summary>
    public static Sprite GetAttackTypeIcon( int kindId )
    {
        // The id is passed through unchanged, so unlike the other two icon methods, ids below 1
        // are not screened out.
        return ResourceManager.GetAttackTypeIcon( kindId );
    }

    /// <summary>
    /// 属性のアイコンを取得する（属性なしはnull）
    /// </summary>
    public static Sprite GetElementIcon( int elementsId )
    {
        // An id of 0 or below means the element has no icon, so callers must handle the null
        // result.
        if ( elementsId < 1 )
        {
            return null;
        }
        return ResourceManager.GetElementIcon( elementsId );
    }

    /// <summary>
    /// 追加効果のアイコンを取得する（アイコンなしはnull）
    /// </summary>
    public static Sprite GetAddStateIcon( int iconId )
    {
        if ( iconId < 1 )
        {
            return null;
        }
        return ResourceManager.GetAddStateIcon( iconId );
    }
}

/*
 * Turns ids into paths under a Resources folder and loads sprites or animator controllers from
 * them; it also builds the text shown for an enchant level. The loaders keep no state.
 * Resources.Load returns null when nothing exists at the built path, and that null goes straight
 * to the caller.
 */
using System.Text;
using UnityEngine;

public static class ResourceManager {

    // キャラクターのアイコンを取得する
    public static Sprite GetCharactersIcon(int raceId, int sexId) {
        // Example: raceId 2 and sexId 1 give the path Icons/Characters/2/1/chip.
        StringBuilder sb = new StringBuilder();
        sb.Append("Icons/Characters/");
        sb.Append(raceId);
        sb.Append("/");
        sb.Append(sexId);
        sb.Append("/");
        sb.Append("chip");
        // LoadAll returns every sub-sprite of the sliced texture at that path, and only the one
        // named chip_0 is returned; the result is null when none matches.
        Sprite[] sprits = Resources.LoadAll<Sprite>(sb.ToString());
        return System.Array.Find<Sprite>(sprits, sprite => sprite.name.Equals("chip_0"));
    }

    // キャラクターの画像を取得する
    public static Sprite GetCharactersImage(int raceId, int sexId) {
        // Same folder layout as the icon, but loads the single asset named whole.
        StringBuilder sb = new StringBuilder();
        sb.Append("Icons/Characters/");
        sb.Append(raceId);
        sb.Append("/");
        sb.Append(sexId);
        sb.Append("/");
        sb.Append("whole");
        return Resources.Load<Sprite>(sb.ToString());
    }

    // キャラクターをアニメションを取得する
    public static RuntimeAnimatorController GetCharactersAnimation(int raceId, int sexId) {
        StringBuilder sb = new StringBuilder();
        sb.Append("Icons/Characters/");
        sb.Append(raceId);
        sb.Append("/");
        sb.Append(sexId);
        sb.Append("/");
        sb.Append("Animation");
        return Resources.Load<RuntimeAnimatorController>(sb.ToString());
    }

    // 数字を取得する
    public static Sprite GetNumIcon(int num) {
        StringBuilder sb = new StringBuilder();
        // Example: num 7 loads Icons/num_7; the other one-number loaders below follow the same
        // prefix-plus-id pattern.
        sb.Append("Icons/num_");
        sb.Append(num);
        return Resources.Load<Sprite>(sb.ToString());
    }

    // 属性アイコンを取得する
    public static Sprite GetElementIcon(int element) {
        StringBuilder sb = new StringBuilder();
        sb.Append("Icons/element_");
        sb.Append(element);
        return Resources.Load<Sprite>(sb.ToString());
    }

    // 状態異常アイコンを取得する
    public static Sprite GetAddStateIcon(int state) {
        StringBuilder sb = new StringBuilder();
        sb.Append("Icons/addstate_");
        sb.Append(state);
        return Resources.Load<Sprite>(sb.ToString());
    }

    // 攻撃タイプアイコンを取得する
    public static Sprite GetAttackTypeIcon(int type) {
        StringBuilder sb = new StringBuilder();
        sb.Append("Icons/attacktype_");
        sb.Append(type);
        return Resources.Load<Sprite>(sb.ToString());
    }

    // アイテムのアイコンを取得する
    public static Sprite GetItemIcon(int iconId) {
        StringBuilder sb = new StringBuilder();
        sb.Append("Icons/Items/");
        sb.Append(iconId);
        return Resources.Load<Sprite>(sb.ToString());
    }

    // エネミーのアイコンを取得する
    public static Sprite GetEnemyIcon(int iconId) {        
		StringBuilder sb = new StringBuilder(); 
        sb.Append("Icons/Enemys/");
        sb.Append(iconId);
		return Resources.Load<Sprite>(sb.ToString()); 
	} 

    // 倍速アイコンを取得する
    public static Sprite GetPlaySpeedIcon(int iconId) {
        StringBuilder sb = new StringBuilder();
        sb.Append("Icons/play_");
        sb.Append(iconId);
        return Resources.Load<Sprite>(sb.ToString());
    }
    
    // メインメニューの背景
	public static Sprite GetMenuSceneBackground () { 
        return Resources.Load<Sprite>("Images/menu_background");
	}

    // 戦闘の背景
	public static Sprite GetBattleSceneBackground () { 
        return Resources.Load<Sprite>("Images/quest_background");
	}

    // 宝箱の画像
	public static Sprite GetTreasureBoxIcon (int num) { 
        // Loads all frames of the sliced tbox_anim texture and returns the one named with the
        // given number; for example, num 3 selects tbox_anim_3, and the result is null if absent.
        Sprite[] sprits = Resources.LoadAll<Sprite>("Icons/tbox_anim");
        StringBuilder sb = new StringBuilder();
        sb.Append("tbox_anim_");
        sb.Append(num);
        return System.Array.Find<Sprite>(sprits, sprite => sprite.name.Equals(sb.ToString()));
	}
	
    // エンチャントしたポイント誌を取得する
    public static string GetEnchantPointText (int enchantId, int enchantLevel) {
        // The result is a full-width space, a plus sign and the level, followed by % only for ids
        // whose branch leaves parcentText alone.
        string pointText = "　+" + enchantLevel;
        string parcentText = "%";        
        // Branches are tested in order, so each bound covers only ids above the previous one. Ids
        // up to 300 drop the %, 301 to 400 keep it, and 401 to 403 drop it. Example: id 250 at
        // level 3 gives the text without %, while id 350 at level 3 ends in %.
        if (enchantId <= 100) { // 100番代。攻撃系   
            parcentText = string.Empty;
        } else if (enchantId <= 200) {  // 200番代。HP回復
            parcentText = string.Empty;
        } else if (enchantId <= 300) {  // 300番代。ガード増加
            parcentText = string.Empty;
        } else if (enchantId == 301 || enchantId <= 400) { // 待ちHP回復
        } else if (enchantId == 401) { // 待ち攻撃
            parcentText = string.Empty;
        } else if (enchantId == 402) {  // 待ちMP回復
            parcentText = string.Empty;
        } else if (enchantId == 403) {  // ガード追加
            parcentText = string.Empty;
        } else if (enchantId == 501 || enchantId == 502) {  // 501番　魔力追加 502番　攻撃増加
        } else if (enchantId == 601 || enchantId == 602) {  // 601番　体力追加　602番　守備力増加
        } else if (enchantId == 603 || enchantId == 604) {  // 603番　精神力追加  604番　魔防力増加
        } else if (enchantId == 701 || enchantId == 702) {  // 701番　素早さ増加　702番　幸運増加
        } else if (enchantId == 801 || enchantId == 802) {  // 801番　足追加　802番　移動タイル数増加
        } else if (enchantId <= 1000) {  // その他
            // Ids 404 to 1000 not named in the pairs above return an empty string; the named pairs
            // keep the full +level% text.
            pointText = string.Empty;
            parcentText = string.Empty;
        } else if (enchantId == 1001 || enchantId == 1002 || enchantId == 1003) {  // 1000番代属性ダメージ増加
        } else {
            // Any id above 1000 other than 1001 to 1003 throws here.
            throw new System.Exception ();
        }
        return pointText + parcentText;
    }
}

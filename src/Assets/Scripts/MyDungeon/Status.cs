/*
 * Holds a character's stats as plain public fields and changes them in place. Copy overwrites
 * every field from another instance and gives elementsIds its own list. Add and both Mul overloads
 * touch only the core stats, the element and ailment resistances, the rate fields and the three
 * special-target coefficients, leaving elementsIds, the bonus fields and the two flags unchanged.
 * Both Mul overloads round up with Mathf.CeilToInt, and DebugPrint logs every field except
 * elementsIds on two lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets Unity serialize instances held in serialized fields. Every numeric field starts at 0, so a
/// new instance adds nothing when passed to Add.
/// </summary>
[Serializable]
public class Status
{
    // 基本。一応default値を保持しておく。
    public int hp = 0;
    public int str = 0;
    public int vit = 0;
    public int intl = 0;
    public int agi = 0;
    public int dex = 0;
    public int luk = 0;
    /// <summary>
    /// Copy replaces this with a new list of the same ids, so copied instances never share a list;
    /// Add and Mul leave it alone.
    /// </summary>
    public List<int> elementsIds = new List<int>();

    // 属性耐性
    public int fireRes = 0;
    public int waterRes = 0;
    public int thunderRes = 0;
    public int windRes = 0;
    public int earthRes = 0;
    public int lightRes = 0;
    public int darkRes = 0;

    // 状態異常耐性
    public int poisonRes = 0;
    public int paralysisRes = 0;
    public int blindRes = 0;
    public int sleepRes = 0;
    public int panicRes = 0;
    public int silentRes = 0;
    public int deathRes = 0;

    // 割合
    public int avoidRate = 0;
    public int counterRate = 0;
    public int magicAvoidRate = 0;
    public int magicCounterRate = 0;
    public int criticalRate = 0;

    // 対象指定効果追加度合い
    // 1, 2, 3、が-3, -2, -1, 1, 2, 3, の値（絶対つけたくないから)
    public int specialTargetCoefOne = 0;
    public int specialTargetCoefTwo = 0;
    public int specialTargetCoefThree = 0;

    // その他
    public int hitRateBonus = 0;        // 命中率追加
    public int guardPerBonus = 0;        // ガード率追加
    public int escapeRateBonus = 0;      // 回避追加
    public int damagePerBonus = 0;       // ダメージ追加
    public int healPerBonus = 0;         // 回復追加
    public int addEffectInvokeRateBonus = 0;       // 追加効果発生追加
    public int criticalDamagePerBonus = 0;       // クリティカルダメージ追加
    public int damageCutPerBonus = 0;       // ダメージカット追加
    public int healValPerBonus = 0;       // 回復量追加
    public int drainPerBonus = 0;       // ドレイン追加
    public int regeneratePerBonus = 0;  // リジェネ追加
    public bool isFloating = false;     // 浮いているかどうか
    /// <summary>
    /// Copy carries the flag over; Add does not combine flags, so the receiving instance keeps its
    /// own value.
    /// </summary>
    public bool isGuts = false;         // 死んだとしても一回だけ生き残るか（バッグっと二重でかけたくないので。。）
    public int itemDropRateBonus = 0;  // アイテムドロップ率アップ
    public int rareDropRateBonus = 0;  // レアドロップ率アップ
    public int expUpPerBonus = 0;       // 経験値増量


    /// <summary>
    /// Writes two log lines, first the summed stats and then the bonus fields and flags;
    /// elementsIds is not printed.
    /// </summary>
    public void DebugPrint()
    {
        Debug.Log(
            "Status hp=" + this.hp
            + ", str=" + this.str
            + ", vit=" + this.vit
            + ", intl=" + this.intl
            + ", agi=" + this.agi
            + ", dex=" + this.dex
            + ", luk=" + this.luk
            + ", fireRes=" + this.fireRes
            + ", waterRes=" + this.waterRes
            + ", thunderRes=" + this.thunderRes
            + ", windRes=" + this.windRes
            + ", earthRes=" + this.earthRes
            + ", lightRes=" + this.lightRes
            + ", darkRes=" + this.darkRes
            + ", poisonRes=" + this.poisonRes
            + ", paralysisRes=" + this.paralysisRes
            + ", blindRes=" + this.blindRes
            + ", sleepRes=" + this.sleepRes
            + ", panicRes=" + this.panicRes
            + ", silentRes=" + this.silentRes
            + ", deathRes=" + this.deathRes
            + ", avoidRate=" + this.avoidRate
            + ", counterRate=" + this.counterRate
            + ", magicAvoidRate=" + this.magicAvoidRate
            + ", magicCounterRate=" + this.magicCounterRate
            + ", criticalRate=" + this.criticalRate
            + ", specialTargetCoefOne=" + this.specialTargetCoefOne
            + ", specialTargetCoefTwo=" + this.specialTargetCoefTwo
            + ", specialTargetCoefThree=" + this.specialTargetCoefThree
        );
            Debug.Log(
            "Extra hitRateBonus = " + this.hitRateBonus
            + ", guardPerBonus=" + this.guardPerBonus
            + ", escapeRateBonus=" + this.escapeRateBonus
            + ", damagePerBonus=" + this.damagePerBonus
            + ", healPerBonus=" + this.healPerBonus
            + ", addEffectInvokeRateBonus=" + this.addEffectInvokeRateBonus
            + ", criticalDamagePerBonus=" + this.criticalDamagePerBonus
            + ", damageCutPerBonus=" + this.damageCutPerBonus
            + ", healValPerBonus=" + this.healValPerBonus
            + ", drainPerBonus=" + this.drainPerBonus
            + ", regeneratePerBonus=" + this.regeneratePerBonus
            + ", isFloating=" + this.isFloating
            + ", isGuts=" + this.isGuts
            + ", itemDropRateBonus=" + this.itemDropRateBonus
            + ", rareDropRateBonus=" + this.rareDropRateBonus
            + ", expUpPerBonus=" + this.expUpPerBonus
        );
    }

    /// <summary>
    /// A null source leaves this instance untouched; otherwise every field, including bonus fields
    /// and flags, is overwritten rather than merged.
    /// </summary>
    public void Copy(Status status)
    {
        if (status == null)
            return;

        this.elementsIds = new List<int>(status.elementsIds);

        this.hp = status.hp;
        this.str = status.str;
        this.vit = status.vit;
        this.intl = status.intl;
        this.agi = status.agi;
        this.dex = status.dex;
        this.luk = status.luk;

        this.fireRes = status.fireRes;
        this.waterRes = status.waterRes;
        this.thunderRes = status.thunderRes;
        this.windRes = status.windRes;
        this.earthRes = status.earthRes;
        this.lightRes = status.lightRes;
        this.darkRes = status.darkRes;

        this.poisonRes = status.poisonRes;
        this.paralysisRes = status.paralysisRes;
        this.blindRes = status.blindRes;
        this.sleepRes = status.sleepRes;
        this.panicRes = status.panicRes;
        this.silentRes = status.silentRes;
        this.deathRes = status.deathRes;

        this.avoidRate = status.avoidRate;
        this.counterRate = status.counterRate;
        this.magicAvoidRate = status.magicAvoidRate;
        this.magicCounterRate = status.magicCounterRate;
        this.criticalRate = status.criticalRate;

        this.specialTargetCoefOne = status.specialTargetCoefOne;
        this.specialTargetCoefTwo = status.specialTargetCoefTwo;
        this.specialTargetCoefThree = status.specialTargetCoefThree;

        this.hitRateBonus = status.hitRateBonus;
        this.guardPerBonus = status.guardPerBonus;
        this.escapeRateBonus = status.escapeRateBonus;
        this.damagePerBonus = status.damagePerBonus;
        this.healPerBonus = status.healPerBonus;
        this.addEffectInvokeRateBonus = status.addEffectInvokeRateBonus;
        this.criticalDamagePerBonus = status.criticalDamagePerBonus;
        this.damageCutPerBonus = status.damageCutPerBonus;
        this.healValPerBonus = status.healValPerBonus;
        this.drainPerBonus = status.drainPerBonus;
        this.regeneratePerBonus = status.regeneratePerBonus;
        this.isFloating = status.isFloating;
        this.isGuts = status.isGuts;
        this.itemDropRateBonus = status.itemDropRateBonus;
        this.rareDropRateBonus = status.rareDropRateBonus;
        this.expUpPerBonus = status.expUpPerBonus;
    }

    /// <summary>
    /// A null argument does nothing. Only the fields through specialTargetCoefThree are summed, so
    /// the bonus fields, flags and elementsIds keep this instance's values.
    /// </summary>
    public void Add(Status status)
    {
        if (status == null)
            return;

        // Plain int addition with no clamping, so hp 100 plus 25 gives 125 and negative sources
        // lower the totals.
        this.hp += status.hp;
        this.str += status.str;
        this.vit += status.vit;
        this.intl += status.intl;
        this.agi += status.agi;
        this.dex += status.dex;
        this.luk += status.luk;

        this.fireRes += status.fireRes;
        this.waterRes += status.waterRes;
        this.thunderRes += status.thunderRes;
        this.windRes += status.windRes;
        this.earthRes += status.earthRes;
        this.lightRes += status.lightRes;
        this.darkRes += status.darkRes;

        this.poisonRes += status.poisonRes;
        this.paralysisRes += status.paralysisRes;
        this.blindRes += status.blindRes;
        this.sleepRes += status.sleepRes;
        this.panicRes += status.panicRes;
        this.silentRes += status.silentRes;
        this.deathRes += status.deathRes;

        this.avoidRate += status.avoidRate;
        this.counterRate += status.counterRate;
        this.magicAvoidRate += status.magicAvoidRate;
        this.magicCounterRate += status.magicCounterRate;
        this.criticalRate += status.criticalRate;

        this.specialTargetCoefOne += status.specialTargetCoefOne;
        this.specialTargetCoefTwo += status.specialTargetCoefTwo;
        this.specialTargetCoefThree += status.specialTargetCoefThree;
    }

    /// <summary>
    /// Scales each summed field by coef and rounds toward positive infinity, so 7 * 1.5 = 10.5
    /// becomes 11 and -3 * 0.5 = -1.5 becomes -1; a coef of 0 zeroes these fields, and the bonus
    /// fields and flags stay as they are.
    /// </summary>
    public void Mul(float coef)
    {
        hp = Mathf.CeilToInt(coef * this.hp);
        str = Mathf.CeilToInt(coef * this.str);
        vit = Mathf.CeilToInt(coef * this.vit);
        intl = Mathf.CeilToInt(coef * this.intl);
        agi = Mathf.CeilToInt(coef * this.agi);
        dex = Mathf.CeilToInt(coef * this.dex);
        luk = Mathf.CeilToInt(coef * this.luk);

        fireRes = Mathf.CeilToInt(coef * this.fireRes);
        waterRes = Mathf.CeilToInt(coef * this.waterRes);
        thunderRes = Mathf.CeilToInt(coef * this.thunderRes);
        windRes = Mathf.CeilToInt(coef * this.windRes);
        earthRes = Mathf.CeilToInt(coef * this.earthRes);
        lightRes = Mathf.CeilToInt(coef * this.lightRes);
        darkRes = Mathf.CeilToInt(coef * this.darkRes);

        poisonRes = Mathf.CeilToInt(coef * this.poisonRes);
        paralysisRes = Mathf.CeilToInt(coef * this.paralysisRes);
        blindRes = Mathf.CeilToInt(coef * this.blindRes);
        sleepRes = Mathf.CeilToInt(coef * this.sleepRes);
        panicRes = Mathf.CeilToInt(coef * this.panicRes);
        silentRes = Mathf.CeilToInt(coef * this.silentRes);
        deathRes = Mathf.CeilToInt(coef * this.deathRes);

        avoidRate = Mathf.CeilToInt(coef * this.avoidRate);
        counterRate = Mathf.CeilToInt(coef * this.counterRate);
        magicAvoidRate = Mathf.CeilToInt(coef * this.magicAvoidRate);
        magicCounterRate = Mathf.CeilToInt(coef * this.magicCounterRate);
        criticalRate = Mathf.CeilToInt(coef * this.criticalRate);

        this.specialTargetCoefOne = Mathf.CeilToInt(coef * this.specialTargetCoefOne);
        this.specialTargetCoefTwo = Mathf.CeilToInt(coef * this.specialTargetCoefTwo);
        this.specialTargetCoefThree = Mathf.CeilToInt(coef * this.specialTargetCoefThree);
    }

    /// <summary>
    /// Multiplies each summed field by coef times the matching field of status, then rounds up; str
    /// 10 with coef 0.01 and status.str 150 gives 10 * 1.5 = 15. A zero in status zeroes that
    /// field. Unlike Copy and Add there is no null check, so status must not be null.
    /// </summary>
    public void Mul(Status status, float coef)
    {
        // The float product coef * status.hp is formed before it multiplies this instance's value,
        // so the whole expression is evaluated in float.
        this.hp = Mathf.CeilToInt(this.hp * (coef * status.hp));
        this.str = Mathf.CeilToInt(this.str * (coef * status.str));
        this.vit = Mathf.CeilToInt(this.vit * (coef * status.vit));
        this.intl = Mathf.CeilToInt(this.intl * (coef * status.intl));
        this.agi = Mathf.CeilToInt(this.agi * (coef * status.agi));
        this.dex = Mathf.CeilToInt(this.dex * (coef * status.dex));
        this.luk = Mathf.CeilToInt(this.luk * (coef * status.luk));

        this.fireRes = Mathf.CeilToInt(this.fireRes * (coef * status.fireRes));
        this.waterRes = Mathf.CeilToInt(this.waterRes * (coef * status.waterRes));
        this.thunderRes = Mathf.CeilToInt(this.thunderRes * (coef * status.thunderRes));
        this.windRes = Mathf.CeilToInt(this.windRes * (coef * status.windRes));
        this.earthRes = Mathf.CeilToInt(this.earthRes * (coef * status.earthRes));
        this.lightRes = Mathf.CeilToInt(this.lightRes * (coef * status.lightRes));
        this.darkRes = Mathf.CeilToInt(this.darkRes * (coef * status.darkRes));

        this.poisonRes = Mathf.CeilToInt(this.poisonRes * (coef * status.poisonRes));
        this.paralysisRes = Mathf.CeilToInt(this.paralysisRes * (coef * status.paralysisRes));
        this.blindRes = Mathf.CeilToInt(this.blindRes * (coef * status.blindRes));
        this.sleepRes = Mathf.CeilToInt(this.sleepRes * (coef * status.sleepRes));
        this.panicRes = Mathf.CeilToInt(this.panicRes * (coef * status.panicRes));
        this.silentRes = Mathf.CeilToInt(this.silentRes * (coef * status.silentRes));
        this.deathRes = Mathf.CeilToInt(this.deathRes * (coef * status.deathRes));

        this.avoidRate = Mathf.CeilToInt(this.avoidRate * (coef * status.avoidRate));
        this.counterRate = Mathf.CeilToInt(this.counterRate * (coef * status.counterRate));
        this.magicAvoidRate = Mathf.CeilToInt(this.magicAvoidRate * (coef * status.magicAvoidRate));
        this.magicCounterRate = Mathf.CeilToInt(this.magicCounterRate * (coef * status.magicCounterRate));
        this.criticalRate = Mathf.CeilToInt(this.criticalRate * (coef * status.criticalRate));

        this.specialTargetCoefOne = Mathf.CeilToInt(this.specialTargetCoefOne * (coef * status.specialTargetCoefOne));
        this.specialTargetCoefTwo = Mathf.CeilToInt(this.specialTargetCoefTwo * (coef * status.specialTargetCoefTwo));
        this.specialTargetCoefThree = Mathf.CeilToInt(this.specialTargetCoefThree * (coef * status.specialTargetCoefThree));
    }
}

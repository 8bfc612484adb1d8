/*
 * Fills a skill detail window from the game's master tables. SetSkillSpec first calls
 * ResetSkillSpec, which puts every field back to placeholder text and destroys icons made by an
 * earlier call. It then looks up the skill and its spec row for the displayed level and fills one
 * of two layouts: a passive one with generated per-level effect text, or an active one with
 * target, damage, type, element and added-effect icons. Added-effect icons are clones of a hidden
 * template, kept in mStateIconList so the next reset can remove them. Finally the description's
 * preferred height decides whether the scrollbar is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using MyLib;

/// <summary>
/// スキルスペック表示
/// </summary>
public class SkillSpecWindowController : MonoBehaviour
{
    //==========================================
    // Field
    //==========================================

	[SerializeField] private Text mName;        			        // スキル名
    [SerializeField] private Text mDescription;   	                // スキル説明文
    /// <summary>
    /// Shown instead of mDescription when the spec row's targetId is 0, and it also receives the
    /// generated per-level effect lines.
    /// </summary>
    [SerializeField] private Text mDescriptionForPassive;           // スキル説明文(パッシブ用)
    /// <summary>
    /// Hidden together with mDescription for passive skills, so target, damage and effect rows
    /// appear only for active ones.
    /// </summary>
    [SerializeField] private GameObject mSpecPanel;                 // スキルスペックパネル
    [SerializeField] private Text mTargetLabel;				        // ターゲットラベル
    [SerializeField] private Text mTarget;        			        // 攻撃対象
    [SerializeField] private Text mDamageLabel;				        // ダメージラベル
    [SerializeField] private Text mDamage;        			        // ダメージ
    [SerializeField] private Text mTypeAndElementLabel; 	        // 種別//属性ラベル
    [SerializeField] private Text mAddStateLabel; 		            // 追加効果ラベル
    [SerializeField] private Image mAttackTypeIcon; 		        // 種別アイコン
    [SerializeField] private Image mAttackElementIcon; 		        // 属性アイコン
    [SerializeField] private Text mAttackTypeNonelabel; 	        // 種別なしラベル
    [SerializeField] private Text mAttackElementNonelabel; 		    // 属性なしラベル
    [SerializeField] private Text mAddState; 		                // 追加効果
    /// <summary>
    /// Inactive template that CreateStateIcons clones under the same parent, placing each clone
    /// along one horizontal row.
    /// </summary>
    [SerializeField] private Image mStateIconBase; 		            // 追加効果ベース
    /// <summary>
    /// Holds the clones made for the current skill; ResetSkillSpec destroys them and empties the
    /// list, so icons never pile up across calls.
    /// </summary>
    private List<Image> mStateIconList = new List<Image>(); 		// 追加効果アイコン

    // 説明文用スクロールエリア
    [SerializeField] protected GameObject mScrollView;
    /// <summary>
    /// Read only when mScrollView is assigned, and in that case it is required: SetSkillSpec shows
    /// or hides this bar and resets its value on each call.
    /// </summary>
    [SerializeField] protected Scrollbar mScrollbar;

	//==========================================
    // MonoBehaviourMethod
    //==========================================

    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
        // テキスト
        mTargetLabel.text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_TARGET );
        // Start can run after SetSkillSpec has already picked the damage or heal label, so the
        // label is filled here only while still empty instead of being overwritten.
        if ( string.IsNullOrEmpty( mDamageLabel.text ) )
        {
            mDamageLabel.text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_DAMAGE );
        }
        mTypeAndElementLabel.text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_ATTACK_ELEMENT );
        mAddStateLabel.text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_ATTACK_ADD_STATE );
        mAttackTypeNonelabel.text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_NONE );
        mAttackElementNonelabel.text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_NONE );

        // 非表示
        mStateIconBase.gameObject.SetActive( false );
    }

    //==========================================
    // SkillSpecWindowControllerMethod
    //==========================================

	/// <summary>
    /// スキルスペックのセット
    /// </summary>
    public void SetSkillSpec( int skillId, int skillLevel )
    {
        // Passes one level as both the current and the displayed level, so passive effect lines
        // show a single value with no arrow, since GetPercentText adds the before value only when
        // the two levels differ.
        this.SetSkillSpec( skillId, skillLevel, skillLevel );
    }

    /// <summary>
    /// スキルスペックのセット
    /// </summary>
    public void SetSkillSpec( int skillId, int nowLevel, int dispLevel  )
    {
        // Resetting first destroys icon clones from the previous skill and restores hyphens and
        // none labels, which stay visible for any row this call does not fill, such as in the
        // random-selection branch.
        this.ResetSkillSpec();
        MyDatabase managerInstance = MyDatabase.Instance;

        // テキスト用
        TextMasterTable textMasterTable = managerInstance.GetTextMasterTable();

        // スキルデータ
        SkillMasterTable skillMasterTable = managerInstance.GetSkillMasterTable();
        SkillMasterData skillMasterData = skillMasterTable.SelectFromPrimaryKey( skillId );

        // The name is the localized name, SPACE, the localized level label and dispLevel; for
        // dispLevel 3 it ends in the level label followed by 3.
        this.mName.text = MyLib.TextManager.Get( textMasterTable.SelectFromPrimaryKey( skillMasterData.nameId ).define )
                        + MyLib.Define.SPACE + MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_LEVEL ) + dispLevel;

        SkillSpecMasterTable skillSpecMasterTable = managerInstance.GetSkillSpecMasterTable();
        // The spec row is chosen by dispLevel, while nowLevel is used only as the before value in
        // passive effect text.
        SkillSpecMasterData skillSpecMasterData = skillSpecMasterTable.SelectFromSkillIdAndLevel( skillId, dispLevel );

        // A targetId of 0 selects the passive layout: the spec panel and normal description are
        // hidden and the passive description is shown.
        if ( skillSpecMasterData.targetId == 0 )
        {
            this.mSpecPanel.gameObject.SetActive( false );
            this.mDescription.gameObject.SetActive( false );
            this.mDescriptionForPassive.gameObject.SetActive( true );
            this.mDescriptionForPassive.text = MyLib.TextManager.Get( textMasterTable.SelectFromPrimaryKey( skillMasterData.descriptionId ).define );
            // Appends the level-based effect lines, which begin with a blank line; for skill 1114
            // with nowLevel 2 and dispLevel 3 this adds the LABEL_EFFECT_DESC_1 text followed by "
            // : 4%→6%".
            this.mDescriptionForPassive.text += GetPassiveSkillEffectData(skillMasterData.id, nowLevel, dispLevel);
        }
        else
        {
            this.mSpecPanel.gameObject.SetActive( true );
            this.mDescription.gameObject.SetActive( true );
            this.mDescriptionForPassive.gameObject.SetActive( false );
            this.mDescription.text = MyLib.TextManager.Get( textMasterTable.SelectFromPrimaryKey( skillMasterData.descriptionId ).define );

            // Only a randomSelectIds value equal to the string "0" fills the target, damage and
            // effect rows; any other value leaves them as ResetSkillSpec set them.
            if ( "0".Equals( skillSpecMasterData.randomSelectIds ) )
            {
                this.mTarget.text = SkillSpecUtil.GetTargetText( skillSpecMasterData.targetId );

                BattleDamageMasterTable battleDamageMasterTable = managerInstance.GetBattleDamageMasterTable();
                BattleDamageMasterData battleDamageMasterData = battleDamageMasterTable.SelectFromPrimaryKey( skillSpecMasterData.damageId );
                // A missing damage row skips damage, type and element, leaving the hyphen and none
                // labels, but the added-effect icons below are still built.
                if ( battleDamageMasterData != null )
                {
                    // Damage text for damageRate 120, fixDamage 30 and attackNum 3 is 120,
                    // PERCENT, SPACE, PLUS, 30, SPACE, _2BYTE_CROSS, 3; a fixed bonus of 0 or less
                    // and a single hit add nothing.
                    StringBuilder damageSb = new StringBuilder()
                                            .Append( battleDamageMasterData.damageRate )
                                            .Append( MyLib.Define.PERCENT );
                    if ( battleDamageMasterData.fixDamage > 0 )
                    {
                        damageSb.Append( MyLib.Define.SPACE ).Append( MyLib.Define.PLUS ).Append( battleDamageMasterData.fixDamage );
                    }
                    if ( battleDamageMasterData.attackNum > 1 )
                    {
                        damageSb.Append( MyLib.Define.SPACE ).Append( MyLib.Define._2BYTE_CROSS ).Append( battleDamageMasterData.attackNum );
                    }
                    this.mDamage.text = damageSb.ToString();

                    // type
                    this.mAttackTypeNonelabel.gameObject.SetActive( false );
                    mAttackTypeIcon.gameObject.SetActive( true );
                    mAttackTypeIcon.sprite = SkillSpecUtil.GetAttackTypeIcon( battleDamageMasterData.kindId );
                    // Kind ids below 2 keep the damage label, and 2 and above switch it to the
                    // heal-value label; the type icon is picked from kindId either way.
                    if ( battleDamageMasterData.kindId < 2 )
                    {
                        this.mDamageLabel.text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_DAMAGE );
                    }
                    else
                    {
                        this.mDamageLabel.text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_HEAL_VAL );
                    }

                    // element
                    Sprite elementSprite = SkillSpecUtil.GetElementIcon( battleDamageMasterData.elementsId );
                    // A null sprite means there is no element icon for that id, so the none label
                    // is shown in its place.
                    if ( elementSprite != null )
                    {
                        mAttackElementIcon.gameObject.SetActive( true );
                        mAttackElementNonelabel.gameObject.SetActive( false );
                        mAttackElementIcon.sprite = elementSprite;
                    }
                    else
                    {
                        mAttackElementIcon.gameObject.SetActive( false );
                        mAttackElementNonelabel.gameObject.SetActive( true );
                    }
                }

                // 追加効果
                CreateStateIcons( skillSpecMasterData.effectIds.Split( MyLib.Define.CHAR_PERIOD ) );
            }
            else    // ランダムでスキルが選ばれる場合.
            {
            }
        }

        // 説明文のスクロール設定
        if ( this.mScrollView != null )
        {
            var scrollAreaHeight = GetScrollAreaHeight();
            // Scrolling is used only when the area height is positive and the description's
            // preferred height reaches it; for example, an area of 250 and a preferred height of
            // 300 turn the bar on.
            var useScroll = (scrollAreaHeight > 0 && this.mDescription.preferredHeight >= scrollAreaHeight );
            this.mScrollbar.gameObject.SetActive( useScroll );
            // Resets the bar on every call so a new skill does not open at the previous scroll
            // position.
            this.mScrollbar.value = 1f;
            if ( useScroll )
            {
                // The extra line break is added after the height check, so it does not affect
                // whether scrolling was chosen.
                this.mDescription.text += "\n";
            }
        }
    }

    /// <summary>
    /// スクロールの高さ取得
    /// </summary>
    private float GetScrollAreaHeight()
    {
        // Sums the window's and the scroll view's sizeDelta heights; with stretched anchors
        // sizeDelta can be negative, so 400 + (-150) gives 250, and a sum of 0 or less turns
        // scrolling off.
        return GetHeight() + mScrollView.GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// 高さ取得
    /// </summary>
    private float GetHeight()
    {
        var rect = base.GetComponent<RectTransform>();
        return rect.sizeDelta.y;
    }

    /// <summary>
    /// スキルスペックのリセット
    /// </summary>
    public void ResetSkillSpec()
    {
        // Restores the damage label because the previous skill may have switched it to the heal
        // label.
        this.mDamageLabel.text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_DAMAGE );

        this.mName.text = MyLib.Define.HYPHEN;   // スキル名
        this.mDescription.text = MyLib.Define.HYPHEN;   // スキル説明文
        this.mDescriptionForPassive.text = MyLib.Define.HYPHEN;   // スキル説明文
        this.mTarget.text = MyLib.Define.HYPHEN;        // 攻撃対象
        this.mDamage.text = MyLib.Define.HYPHEN;        // ダメージ
        // Starts as the none label, and CreateStateIcons empties it only when at least one icon is
        // made.
        this.mAddState.text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_NONE );        // 追加効果
        this.mAttackTypeIcon.gameObject.SetActive( false );         // 種別
        this.mAttackElementIcon.gameObject.SetActive( false );         // 属性
        this.mAttackTypeNonelabel.gameObject.SetActive( true );    // 種別なし
        this.mAttackElementNonelabel.gameObject.SetActive( true );    // 属性なし

        // 追加効果アイコン
        foreach ( Image image in mStateIconList )
        {
            // Unity destroys the clone at the end of the frame, while the list is emptied right
            // away.
            Destroy( image.gameObject );
        }
        this.mStateIconList.Clear();
    }

    /// <summary>
    /// 追加効果アイコンを作る
    /// </summary>
    private void CreateStateIcons( string[] effectIds )
    {
        if ( effectIds != null && effectIds.Length > 0 )
        {
            MyDatabase managerInstance = MyDatabase.Instance;

            BattleEffectMasterTable battleEffectMasterTable = managerInstance.GetBattleEffectMasterTable();
            AddStateMasterTable addStateMasterTable = managerInstance.GetAddStateMasterTable();

            // Sprites are gathered first so the row can be centred on the final count; ids with no
            // effect row or a null icon sprite are dropped, so there can be fewer icons than ids.
            List<Sprite> stateSprites = new List<Sprite>();
            for ( int i = 0; i < effectIds.Length; i++ )
            {
                BattleEffectMasterData battleEffectMasterData = battleEffectMasterTable.SelectFromPrimaryKey( int.Parse( effectIds[ i ] ) );
                if ( battleEffectMasterData != null )
                {
                    Sprite stateSprite = SkillSpecUtil.GetAddStateIcon( addStateMasterTable.SelectFromPrimaryKey( battleEffectMasterData.addStateId ).iconId );
                    if ( stateSprite != null )
                    {
                        stateSprites.Add( stateSprite );
                    }
                }
            }

            // 生成位置決め
            float width = 50f;
            // Centres the row on x = 0 with 50-unit spacing: 3 sprites give baseX -(3-1)*25 = -50
            // and x values of -50, 0 and 50, while 1 sprite gives 0.
            float baseX = (stateSprites.Count-1) * (width/2f) * -1f;

            for ( int i = 0; i < stateSprites.Count; i++ )
            {
                Image image = GameObject.Instantiate( mStateIconBase );
                image.gameObject.SetActive( true );
                // いったんスケールとminとmaxと位置保存しとかないと色々ずれる
                RectTransform rect = image.GetComponent<RectTransform>();
                Vector3 saveLocalScale = rect.localScale;
                Vector2 saveSizeDelta = rect.sizeDelta;
                Vector2 saveOffsetMin = rect.offsetMin;
                Vector2 saveOffsetMax = rect.offsetMax;
                Vector2 saveAnchoredPosition = rect.anchoredPosition;
                // SetParent keeps the world position by default, which recalculates local scale,
                // size and offsets against the new parent; writing the saved values back makes
                // each clone match the template's layout.
                rect.SetParent( mStateIconBase.transform.parent );
                rect.localScale = saveLocalScale;
                rect.sizeDelta = saveSizeDelta;
                rect.offsetMin = saveOffsetMin;
                rect.offsetMax = saveOffsetMax;
                // Only x is replaced, so the template's anchored y keeps all icons on one line.
                saveAnchoredPosition.x = baseX + (width * i);
                rect.anchoredPosition = saveAnchoredPosition;

                image.sprite = stateSprites[ i ];
                // Tracked here so the next ResetSkillSpec destroys it.
                mStateIconList.Add( image );
            }
        }

        // ResetSkillSpec empties the list first, so the count covers only this call's icons; when
        // any exist, the text is cleared so the icons replace the none label.
        if ( mStateIconList.Count > 0 )
        {
            mAddState.text = string.Empty;
        }
        else
        {
            mAddState.text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_NONE );
        }
    }

    /// <summary>
    /// パッシブスキルの効果内容取得
    /// </summary>
    private string GetPassiveSkillEffectData(int skillId, int level1, int level2)
    {
        // Every result starts with two line breaks to separate it from the description; branches
        // with nothing to add replace the whole string with an empty one, dropping the breaks as
        // well.
        string addMessage = "\n\n";
        int addMag = 0;
        bool isSet = true;    // 計算が入っているかフラグ
        // Skills listed in this switch scale linearly as level times addMag; skill 1111 (addMag 3)
        // with level1 2 and level2 3 gives 6 and 9.
        switch(skillId)
        {
            // 防御時HP回復(20%)
            case 1111: addMag = 3; break;
            // 行動時HP回復(5%)
            case 1114: addMag = 2; break;
            // 行動時SP回復(3%)
            case 1115: addMag = 2; break;
            // 行動時SP消費減無効(15%)
            case 1116: addMag = 2; break;
            // 自分の行動では追加効果発動しない(25%)
            case 1117: addMag = 1; break;
            // HP大回復率アップ(20%)
            case 1118: addMag = 3; break;
            // 回復魔法効果アップ(20%)
            case 1119: addMag = 3; break;
            // 状態異常成功率アップ(5%)
            case 1120: addMag = 2; break;
            // 他キャラへの状態異常成功率低下(20%)
            case 1121: addMag = 1; break;
            // パーティの素早さアップ(1%)
            case 1122: addMag = 10; break;
            // 隙間ガード(9%)
            case 1123: addMag = 3; break;
            // 攻撃力アップ(5%)
            case 1124: addMag = 2; break;
            // 追加効果成功率アップ(30%)
            case 1125: addMag = 1; break;
            // 与回復力アップ(20%)
            case 1126: addMag = 2; break;
            // クリティカル率アップ(10%)
            case 1127: addMag = 2; break;
            // 完全回避率アップ(5%)
            case 1128: addMag = 2; break;
            // 毎ターンSP回復(0.1%)
            case 1129: addMag = 10; break;
            // ドレイン倍率アップ(10%)
            case 1130: addMag = 3; break;
            // 先制率アップ(1%)
            case 1131: addMag = 10; break;
            // 連続ターゲット攻撃ダメ半減無効(30%)
            case 1132: addMag = 1; break;
            // 被ダメージ減少(5%)
            case 1137: addMag = 2; break;
            // 行動時ドレイン(1%)
            case 1140: addMag = 4; break;
            // クリティカル被ダメカット(15%)
            case 1141: addMag = 3; break;
            // 先制率アップ(1%)
            case 1145: addMag = 5; break;
            default:
                // Unlisted skills fall through to the special formulas below.
                isSet = false;
                break;
        }
        if (isSet)
        {
            // Every linear case shares the LABEL_EFFECT_DESC_1 label.
            addMessage += GetPercentText(MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_EFFECT_DESC_1 ),
                level1, level2,
                level1 * addMag, level2 * addMag);
        } else {
            // ディフェンシブガード(25%-10%)
            if (skillId == 1112)
            {
                // Produces two lines, guard at 5 per level and dodge at 2 per level, so level 4
                // gives 20 and 8.
                int guardBaseVal = 5; int dodgeBaseVal = 2;
                addMessage += GetPercentText(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_EFFECT_DESC_2), level1, level2,
                    level1 * guardBaseVal, level2 * guardBaseVal);
                addMessage += "\n";
                addMessage += GetPercentText(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_EFFECT_DESC_3), level1, level2,
                    level1 * dodgeBaseVal, level2 * dodgeBaseVal);
            }
            // 生命の鼓動(-30%+10%)
            else if (skillId == 1113)
            {
                // Starts negative at -30 plus 5 per level, so level 2 gives -20 and level 6 gives
                // 0.
                int baseVal = -30; int magVal = 5;
                addMessage += GetPercentText(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_EFFECT_DESC_1),
                    level1, level2,
                    baseVal + (level1 * magVal), baseVal + (level2 * magVal));
            }
            // ドレインマスタリ(20%-2%)
            else if (skillId == 1133)
            {
                // Falls with level as 20 minus 2 per level, so level 3 gives 14.
                int baseVal = 20; int magVal = 2;
                addMessage += GetPercentText(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_EFFECT_DESC_1),
                    level1, level2,
                    baseVal - (level1 * magVal), baseVal - (level2 * magVal));
            }
            // 隙間ガードマスタリ(30%+6%)
            else if (skillId == 1134)
            {
                // A before level of 0 shows 0 instead of the base; otherwise the value is 30 plus
                // 6 per level, so level 1 gives 36, and the after value has no such guard.
                int baseVal = 30; int magVal = 6;
                addMessage += GetPercentText(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_EFFECT_DESC_1),
                    level1, level2,
                    level1 == 0 ? 0 : baseVal + (level1 * magVal), baseVal + (level2 * magVal));
            }
            // 刻印強化(55%+6%)
            else if (skillId == 1135)
            {
                // Same shape with base 55: a before level of 0 shows 0, and level 2 gives 67.
                int baseVal = 55; int magVal = 6;
                addMessage += GetPercentText(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_EFFECT_DESC_1),
                    level1, level2,
                    level1 == 0 ? 0 : baseVal + (level1 * magVal), baseVal + (level2 * magVal));
            }
            // HP大回復率ダウン(50%+6%-40%-5%)
            else if (skillId == 1136)
            {
                // Produces two lines, 50 plus 6 per level rising and 40 minus 5 per level falling,
                // so level 2 gives 62 and 30.
                int hpBaseVal = 50; int hpMagVal = 6;
                int asBaseVal = 40; int asMagVal = 5;
                addMessage += GetPercentText(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_EFFECT_DESC_5), level1, level2,
                    hpBaseVal + (level1 * hpMagVal), hpBaseVal + (level2 * hpMagVal));
                addMessage += "\n";
                addMessage += GetPercentText(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_EFFECT_DESC_6), level1, level2,
                    asBaseVal - (level1 * asMagVal), asBaseVal - (level2 * asMagVal));
            }
            // 状態回復(空)
            else if (skillId == 1138)
            {
                // These listed ids, like any unknown id, add no effect text at all.
                addMessage = string.Empty;
            }
            // 行動不能回復(空)
            else if (skillId == 1139)
            {
                addMessage = string.Empty;
            }
            // 毒耐性(空)
            else if (skillId == 1142)
            {
                addMessage = string.Empty;
            }
            // 豊穣の祈り(HP回復80%+2.5%)(20%)
            else if (skillId == 1143)
            {
                // The fractional step goes through the float overload, so level 3 gives 80 + 7.5 =
                // 87.5, printed in the current culture's number format; the second line is 20 per
                // level.
                int hpBaseVal = 80; float hpMagVal = 2.5f;
                int magVal = 20;
                addMessage += GetPercentText(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_EFFECT_DESC_7), level1, level2,
                    hpBaseVal + (level1 * hpMagVal), hpBaseVal + (level2 * hpMagVal));
                addMessage += "\n";
                addMessage += GetPercentText(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_EFFECT_DESC_4),
                    level1, level2, level1 * magVal, level2 * magVal);
            }
            // 幸運(50%+15%)
            else if (skillId == 1144)
            {
                int baseVal = 50; int magVal = 15;
                // Counts from level 1 as 50 plus 15 times (level - 1), so level 1 gives 50 and
                // level 3 gives 80, while a before level of 0 shows 0.
                addMessage += GetPercentText(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_EFFECT_DESC_8),
                    level1, level2,
                    level1 == 0 ? 0 : baseVal + ((level1-1) * magVal), baseVal + ((level2-1) * magVal));
            }
            else
            {
                addMessage = string.Empty;
            }
        }

        return addMessage;
    }

    /// <summary>
    /// パーセントテキストの取得
    /// </summary>
    private string GetPercentText(string label, int level1, int level2, int val1, int val2 )
    {
        // Int and float values are turned into strings and handed to the string overload, which
        // does all the formatting.
        return GetPercentText( label, level1, level2, val1.ToString(), val2.ToString() );
    }
    private string GetPercentText(string label, int level1, int level2, float val1, float val2 )
    {
        return GetPercentText( label, level1, level2, val1.ToString(), val2.ToString() );
    }
    private string GetPercentText(string label, int level1, int level2, string val1, string val2 )
    {
        // Builds the label, " : ", then val1 and "%→" only when the levels differ, then val2 and
        // "%"; levels 2 and 3 with values 4 and 6 give " : 4%→6%", while equal levels give only "
        // : 6%".
        string resultText = label + " : ";
        if ( level1 != level2 )
        {
            resultText = resultText + val1 + "%→";
        }
        resultText = resultText + val2 + "%";

        return resultText;
    }
}

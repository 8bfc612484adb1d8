/*
 * Ties one combatant's battle logic, inherited from StatusManager, to a prefab on screen.
 * InitStatus instantiates and places the prefab, passes this object to the base as its listener,
 * then seeds the current state list from the buffs' add states. Battle events arrive through the
 * On methods, which drive animations, sounds and toasts on the prefab's
 * AbstractBattleBaseController and forward hp and state changes to mListener. mNowAddStateDataList
 * is updated on each state event and sent with every state change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MyLib;
using System.Collections;

public class StatusManagerWithBattleBase : StatusManager
	, BattleBaseEventListener
	, ActionNoticeListener
{
	/// <summary>
	/// Instance of the side's prefab. ResetPositionId moves it and Destroy removes it.
	/// </summary>
	GameObject mBase;

	AbstractBattleBaseController mAnimationController;//表示用

	StatusManagerWithBattleBaseEventListner mListener;//通信用

	/// <summary>
	/// Add states currently on this combatant. OnAddState removes an entry with the same id before
	/// adding the new one.
	/// </summary>
	List<AddStateMasterData> mNowAddStateDataList = new List<AddStateMasterData>();

	static readonly int TEXT_FONT_SIZE = 32;

	public void InitStatus(
		POWER_SIDE side,
		int orgPositionId,
		int realPositionId,
		Status orgStatus,
		Status realStatus,
		List<Buff> passiveBuffs,
		List<Buff> activeBuffs,
		List<int> activeSkillIds,
		List<int> activeSkillLevels,
		List<int> passiveSkillIds,
		List<int> passiveSkillLevels,
		int imageId,
		GameObject parent,
		StatusManagerWithBattleBaseEventListner listener,
		int rightHandItemKindFlg,
		int leftHandItemKindFlg,
		bool isLostableStage
	)
	{
		mListener = listener;

		string path;
		// The prefab is chosen by side: party, party shown as enemy, or any other side as enemy.
		if( side == POWER_SIDE.PLAYER ) {
			path = "Prefabs/PartyBase";
		}else if( side == POWER_SIDE.PLAYER_ENEMY ) {
			path = "Prefabs/PlayerEnemyBase";
		}else {
			path = "Prefabs/EnemyBase";
		}

		GameObject prefab = Resources.Load( path ) as GameObject;
		mBase = GameObject.Instantiate( prefab );

		RectTransform rectTransform = mBase.transform as RectTransform;
		// SetParent with one argument keeps the world position, so the offsets and scale are
		// copied back from the prefab before the position is set from the slot table.
		rectTransform.SetParent( parent.transform );
		rectTransform.offsetMin = prefab.GetComponent<RectTransform>().offsetMin;
		rectTransform.offsetMax = prefab.GetComponent<RectTransform>().offsetMax;
		rectTransform.localScale = prefab.transform.localScale;
		rectTransform.anchoredPosition = GetPosition( side, realPositionId );

		// This object is passed along with the values. IsDead, IsHide and GetHpPersent are read
		// only after this call.
		base.InitStatus(
			side,
			orgPositionId,
			realPositionId,
			orgStatus,
			realStatus,
			passiveBuffs,
			activeBuffs,
			activeSkillIds,
			activeSkillLevels,
			passiveSkillIds,
			passiveSkillLevels,
			this,
			rightHandItemKindFlg,
			leftHandItemKindFlg,
			isLostableStage
		);

		AddStateMasterTable addStateMasterTable = MyDatabase.Instance.GetAddStateMasterTable();

		List<Buff> buffs = new List<Buff>();
		buffs.AddRange( passiveBuffs );
		buffs.AddRange( activeBuffs );
		// Each buff's add state is looked up, and buffs with no master row are skipped.
		foreach( Buff buff in buffs )
		{
			AddStateMasterData data = addStateMasterTable.SelectFromPrimaryKey( buff.GetAddStateId() );
			if( data != null )
			{
				mNowAddStateDataList.Add( data );
			}
		}

		mAnimationController = mBase.GetComponent<AbstractBattleBaseController>();
		mAnimationController.SetBase( imageId, this, ( !IsDead() && !IsHide() ) );
		// The click delegate keeps the side and realPositionId given to InitStatus.
		mAnimationController.SetOnClickButtonListener(
			delegate() {
				mListener.OnClick( side, realPositionId );
			}
		);
		// The hp gauge is only set here when hp is below full.
		if( GetHpPersent() < 1 ) {
			mAnimationController.SetHpGaugePercent( GetHpPersent() );
		}
	}

	public override BattleAction GetAction( int actionTime, int timing )
	{
		BattleAction action = base.GetAction( actionTime, timing );

		//MonoBehaviourを継承出来なかったので対応
		if( action != null ) {
			// When an action is chosen, the skill name is resolved through the skill master, then
			// the text master, then TextManager, and it is shown before the attack animation. A
			// null action shows nothing.
			int skillId = action.GetSkillId();
			MyDatabase myDb = MyDatabase.Instance;
			mAnimationController.ShowSkillName( MyLib.TextManager.Get( myDb.GetTextMasterTable().SelectFromPrimaryKey( myDb.GetSkillMasterTable().SelectFromPrimaryKey( skillId ).nameId ).define ) );
			mAnimationController.AnimationAttack();
		}
		return action;
	}

	Vector2 GetPosition( POWER_SIDE side, int positionId )
	{
		float[,] idPos = new float[,] {
			{ -275f, 20f },{ -255f, -60f },{ -235f, -140f },
			{ -195f, 20f },{ -175f, -60f },{ -155f, -140f },
			{ -115f, 20f },{ -95f, -60f },{ -75f, -140f }
		};

		// The table holds nine fixed x, y slots for positions 1 to 9. Enemy and party-as-enemy
		// sides mirror x, so position 4 gives (-195, 20) for the party and (195, 20) for an enemy.
		int idPosIndex = positionId - 1;
		
		float xFactor = 1.0f;
		if( side == POWER_SIDE.ENEMY || side == POWER_SIDE.PLAYER_ENEMY ) {
			xFactor = -1;
		}
		return new Vector2( idPos[ idPosIndex, 0 ] * xFactor, idPos[ idPosIndex, 1 ] );
	}

	public void Destroy()
	{
		GameObject.Destroy( mBase );
	}

	public void OnDamage( POWER_SIDE side , int positionId, int value, int elementId, bool isCritical ) {

		mAnimationController.SetHpGaugePercent( GetHpPersent() );

        // Element ids 0 to 7 each pick a sound and a damage animation. Any other id plays neither.
        switch (elementId) {
        case 0:
			BgmManager.PlaySound( MyLib.Define.SOUND_ATTACK_PHY );
            mAnimationController.AnimationDamage();
            break;
        case 1:
			BgmManager.PlaySound( MyLib.Define.SOUND_ATTACK_FIRE );
            mAnimationController.AnimationDamageFire();
            break;
        case 2:
			BgmManager.PlaySound( MyLib.Define.SOUND_ATTACK_WATER );
            mAnimationController.AnimationDamageWater();
            break;
        case 3:
			BgmManager.PlaySound( MyLib.Define.SOUND_ATTACK_THUNDER );
            mAnimationController.AnimationDamageThunder();
            break;
        case 4:
			BgmManager.PlaySound( MyLib.Define.SOUND_ATTACK_WIND );
            mAnimationController.AnimationDamageWind();
            break;
        case 5:
			BgmManager.PlaySound( MyLib.Define.SOUND_ATTACK_EARTH );
            mAnimationController.AnimationDamageEarth();
            break;
        case 6:
			BgmManager.PlaySound( MyLib.Define.SOUND_ATTACK_LIGHT );
            mAnimationController.AnimationDamageLight();
            break;
        case 7:
			BgmManager.PlaySound( MyLib.Define.SOUND_ATTACK_DARK );
            mAnimationController.AnimationDamageDark();
            break;
        default:
            break;
        }

		// A negative value is shown as its absolute value in green. Critical hits are red at size
		// 60.
		if( value >= 0 ) {
			if( isCritical ) {
				mAnimationController.ShowToast( value.ToString(), Color.red, 60 );
			}else {
				mAnimationController.ShowToast( value.ToString(), Color.yellow );
			}
		}else {
			value *= -1;
			mAnimationController.ShowToast( value.ToString(), Color.green );
		}

		mListener.OnChangeHp( side, positionId, GetNowStatus().hp );
	}

	public void OnAvoid( POWER_SIDE side , int positionId) {
		mAnimationController.ShowToast( MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_AVOID) , Color.white, TEXT_FONT_SIZE );
	}

	public void OnCounter( POWER_SIDE side , int positionId) {
		mAnimationController.AnimationCounter();
		BgmManager.PlaySound( MyLib.Define.SOUND_COUNTER );
		mAnimationController.ShowToast( MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_COUNTER), Color.white, TEXT_FONT_SIZE );
	}

	public void OnHeal( POWER_SIDE side , int positionId ,int value) {
		BgmManager.PlaySound( MyLib.Define.SOUND_HEAL_1 );
		mAnimationController.SetHpGaugePercent( GetHpPersent() );
		mAnimationController.AnimationHeal();
		mAnimationController.ShowToast( value.ToString(), Color.green );

		mListener.OnChangeHp( side, positionId, GetNowStatus().hp );
	}

	public void OnAddState( POWER_SIDE side , int positionId, List<AddStateMasterData> addStateMasterDataList) {

		bool isDead = false;

		MyDatabase myDb = MyDatabase.Instance;

		foreach( AddStateMasterData data in addStateMasterDataList )
		{
			mAnimationController.ShowToast( MyLib.TextManager.Get(myDb.GetTextMasterTable().SelectFromPrimaryKey( data.nameId ).define ), ( data.isBuff ) ? Color.white : Color.cyan, TEXT_FONT_SIZE );
			if( data.id == 7 ) { // 7: dead state
				// The dead state stops handling of the remaining states, and the listener then
				// gets an hp change instead of the state list.
				isDead = true;
				break;
			}

			//既存なら削除
			int count = 0;
			// The index only advances when nothing was removed, because RemoveAt shifts the next
			// entry into the same index. This clears every entry with the id.
			while( count < mNowAddStateDataList.Count )
			{
				if( mNowAddStateDataList[ count ].id == data.id ) {
					mNowAddStateDataList.RemoveAt( count );
				}else {
					count ++;
				}
			}

			//状態変化追加
			mNowAddStateDataList.Add( data );
		}

		if( isDead ) {
			mListener.OnChangeHp( side, positionId, GetNowStatus().hp );
		}else {
			mListener.OnChangeState( side, positionId, mNowAddStateDataList );
		}
	}

	public void OnRemoveState( POWER_SIDE side , int positionId, List<int> addStateIdList )
	{
		foreach( int removeAddStateId in addStateIdList )
		{
			//状態変化削除
			foreach( AddStateMasterData data in mNowAddStateDataList )
			{
				if( removeAddStateId == data.id ) {
					// Breaking right after Remove ends the enumeration before it goes on over the
					// changed list. As a result, at most one entry per id is removed in each call.
					mNowAddStateDataList.Remove( data );
					break;
				}
			}
		}

		mListener.OnChangeState( side, positionId, mNowAddStateDataList );
	}

	public void OnHide( POWER_SIDE side , int positionId ) {
		mAnimationController.AnimationHide();
	}

	public void OnDead( POWER_SIDE side , int positionId, bool isExpDouble ) {
		mListener.OnDead( side, positionId, isExpDouble );
		// The listener hears of the death at once. The coroutine runs on the controller and waits
		// half a second before the dead sound and animation.
		mAnimationController.StartCoroutine( OnDead() );
	}

	IEnumerator OnDead() {
		yield return new WaitForSeconds( 0.5f );
		BgmManager.PlaySound( MyLib.Define.SOUND_DEAD );
		mAnimationController.AnimationDead();
	}

	public int OnDamageSp( POWER_SIDE side, int positionId ) {
		return mListener.OnDamageSp( side, positionId );
	}

	public bool IsBossBattle() {
		return mListener.IsBossBattle();
	}

	public bool IsHideable() {
		return mListener.IsHideable();
	}


	public void OnFinishAnimationAttack()
	{
	}
	
	public void OnFinishAnimationEffect()
	{
	}


	public void OnFinishAnimationHide()
	{
		// Once the hide or dead animation ends, the hp gauge is hidden.
		mAnimationController.SetHpGaugeVisible( false );
	}

	
	public void OnFinishAnimationDead()
	{
		mAnimationController.SetHpGaugeVisible( false );
	}

	public override void ResetPositionId()
	{
		base.ResetPositionId();
		
		if( mBase != null ) {
			RectTransform rectTransform = mBase.transform as RectTransform;
			// After the base updates the position, the object moves to its new slot and takes the
			// same sibling slot that the builder's table gives.
			rectTransform.anchoredPosition = GetPosition( GetPowerSide(), GetNowPositionId() );

			int[] siblingIndexOrder = new int[]{ 0, 3, 6, 1, 4, 7, 2, 5, 8 };
			mBase.transform.SetSiblingIndex( siblingIndexOrder[ GetNowPositionId() - 1 ] );
		}
	}

	public override void Remove()
	{
		Destroy();
	}
}

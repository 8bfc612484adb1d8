/*
 * Turns build sets into battle status managers, each with its own on-screen base object. The
 * managers are created in a display order derived from position but returned in the caller's
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

public static class StatusManagerBuilder
{
	//バトル用
	static readonly int[] SIBLING_INDEX_ORDER = new int[]{ 0, 3, 6, 1, 4, 7, 2, 5, 8 };

	public static List<StatusManager> GetStatusManagerWithBattleBaseList( List<StatusManagerBuildSet> buildSetList, GameObject parent, StatusManagerWithBattleBaseEventListner listener, bool isLostableStage )
	{
		// The table maps position id minus one to a sibling slot, so position 2 goes to slot 3 and
		// position 4 to slot 1. siblingIndexOrder remembers each set's input index, which lets
		// result keep the input order. Positions must be between 1 and 9. If two sets share a
		// position, the later one overwrites the slot and the earlier one's entry in result stays
		// null.
		StatusManager[] result = new StatusManager[ buildSetList.Count ];
		int[] siblingIndexOrder = new int[ SIBLING_INDEX_ORDER.Length ];
		StatusManagerBuildSet[] sortedBuildSet = new StatusManagerBuildSet[ SIBLING_INDEX_ORDER.Length ];

		//buildSetListを親の仕様どおりにソート
		for( int index = 0 ; index < buildSetList.Count ; index ++ )
		{
			StatusManagerBuildSet buildSet = buildSetList[ index ];
			int siblingIndex = SIBLING_INDEX_ORDER[ buildSet.GetRealPositionId() - 1 ];

			siblingIndexOrder[ siblingIndex ] = index;//いくつめの配列に保存されているか
			sortedBuildSet[ siblingIndex ] = buildSet;
		}

		for( int index = 0 ; index < sortedBuildSet.Length ; index ++ )
		{
			StatusManagerBuildSet buildSet = sortedBuildSet[ index ];
			if( buildSet == null ) {
				continue;
			}

			StatusManagerWithBattleBase baseSM = CreateStatusManager( buildSet, parent, listener, isLostableStage );
			result[ siblingIndexOrder[ index ] ] = baseSM;
		}

		return new List<StatusManager>( result );
	}

	static StatusManagerWithBattleBase CreateStatusManager( StatusManagerBuildSet buildSet, GameObject parent, StatusManagerWithBattleBaseEventListner listener, bool isLostableStage )
	{
		// Weapon flag 0 goes in as the right hand and flag 1 as the left hand.
		int[] weaponItemKindFlgs = buildSet.GetWeaponItemKindFlgs();

		StatusManagerWithBattleBase baseStatusManager = new StatusManagerWithBattleBase();
		baseStatusManager.InitStatus( 
			buildSet.GetSide(),
			buildSet.GetOrgPositionId(),
			buildSet.GetRealPositionId(),
			buildSet.GetOrgStatus(),
			buildSet.GetRealStatus(),
			buildSet.GetPassiveBuffs(),
			buildSet.GetActiveBuffs(),
			buildSet.GetActiveSkillIds(),
			buildSet.GetActiveSkillLevels(),
			buildSet.GetPassiveSkillds(),
			buildSet.GetPassiveSkillLevels(),
			buildSet.GetImageId(),
			parent.gameObject,
			listener,
			weaponItemKindFlgs[ 0 ],
			weaponItemKindFlgs[ 1 ],
			isLostableStage
		);

		return baseStatusManager;
	}
}

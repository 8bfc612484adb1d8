/*
 * Holds one medal shop row as four integer fields, id, level, num and value, and can log them
 * through Debug.Log.
 */
using UnityEngine;
using MyLib;

/// <summary>
/// メダルショップマスター.
/// </summary>
public class MedalShopMasterData : AbstractData
{
	public int id = 0;
	public int level = 0;
	public int num = 0;
	public int value = 0;


	public MedalShopMasterData()
	{}

	public void DebugPrint()
	{
		Debug.Log("MedalShopMasterData id=" + id + ", level=" + level + ", num=" + num + ", value=" + value);
	}
}

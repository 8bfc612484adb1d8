/*
 * Holds one TextMaster row: an id paired with its define string.
 */
using UnityEngine;

public class TextMasterData : AbstractData
{
	public int id;
	public string define = string.Empty; 

	public TextMasterData()
	{

	}

	public void DebugPrint()
	{
		Debug.Log("TextMasterData " 
			+ "id=" + id
			+ ", define=" + define
			);
	}

}

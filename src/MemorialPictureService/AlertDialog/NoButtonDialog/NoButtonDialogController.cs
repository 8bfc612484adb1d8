/*
 * Alert dialog without buttons whose minimum height is fixed at 190.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoButtonDialogController : AlertDialogController {

	public static readonly int MIN_HEIGHT = 190; //アラートの高さ
	
	protected override int GetMinHeight ()
	{
		return MIN_HEIGHT;
	}
}

/*
 * Gives a battle party character its animation: the image id is used as a party capture key, and
 * that row's race and sex choose the animator controller.
 */
using MyLib;
using UnityEngine;

/**
 * バトルプレイヤー画面制御クラス
 */
public class PartyBaseController : AbstractBattleBaseController
{

  // 画像をライブラリから持ってくる処理
  protected override void SetImage(int imageId, UnityEngine.UI.Image imageBase)
  {
    // たたかうキャラクターの画像を付与する
    Animator animator = imageBase.gameObject.GetComponent<Animator>();
    PartyCaptureData partyCaptureData = MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(imageId);
    animator.runtimeAnimatorController = ResourceManager.GetCharactersAnimation(partyCaptureData.raceId, partyCaptureData.sexId);
  }
}

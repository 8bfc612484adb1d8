/*
 * Gives a battle enemy character its animation by splitting the image id into tens for race and
 * units for sex; for example, 23 gives race 2 and sex 3.
 */
using MyLib;
using UnityEngine;

/**
 * バトル敵画面制御クラス
 */
public class PlayerEnemyBaseController : AbstractBattleBaseController
{

  // 画像をライブラリから持ってくる処理
  protected override void SetImage(int imageId, UnityEngine.UI.Image imageBase)
  {
    // たたかうキャラクターの画像を付与する
    var raceId = (int)imageId / 10;
    var sexID = (int)imageId % 10;
    Animator animator = imageBase.gameObject.GetComponent<Animator>();
    animator.runtimeAnimatorController = ResourceManager.GetCharactersAnimation(raceId, sexID);
  }

}

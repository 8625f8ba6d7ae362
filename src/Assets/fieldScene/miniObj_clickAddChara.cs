/*
 * Popup showing a newly spawned character walking. setCharaID picks which label to show and starts
 * a coroutine that resizes the image to the character's first frame and cycles its walk frames
 * every 0.3 s. finishAnime hides the popup, and deactivating the object also ends the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class miniObj_clickAddChara : MonoBehaviour {
	[SerializeField]
	private Image render;
	[SerializeField]
	private GameObject newObj;
	[SerializeField]
	private GameObject txt;

	private Vector2 spriteRectSize = Vector2.zero;
	private Vector2 defaultSpriteSize;
	private float defaultSpriteBoundsX;
	private RectTransform spriteRect;
	private WaitForSeconds waitTime = new WaitForSeconds(0.3f);

	/// <summary>
	/// The reference sprite must be assigned in the scene, because its width is the baseline for
	/// later resizing.
	/// </summary>
	private void Awake(){
		spriteRect = render.gameObject.GetComponent<RectTransform> ();
		defaultSpriteBoundsX = render.sprite.bounds.size.x;
		defaultSpriteSize = spriteRect.sizeDelta;
	}

	/// <summary>
	/// Exactly one of the new marker and the plain text is shown.
	/// </summary>
	public void setCharaID(int charaID,bool isNew){
		newObj.SetActive (isNew);
		txt.SetActive (!isNew);
		gameObject.SetActive (true);
		StartCoroutine (loopAnime (charaID));
	}

	IEnumerator loopAnime(int charaID){
		int max = dataManager.instance.charaSprite.chara[dataManager.instance.charaState.param [charaID].sprite].walkImgName.Length;

		int count = 0;

		//最初のスプライトのイメージからサイズ取得
		render.sprite = dataManager.instance.loadSprite (contentsType.chara,
			dataManager.instance.charaSprite.chara [
			dataManager.instance.charaState.param [charaID].sprite].walkImgName [count]);

		//当たり判定に沿ってサイズ変更
		spriteRectSize = defaultSpriteSize;
		// Only the width scales, by the ratio of sprite widths. For example, a baseline of 2 and a
		// first frame of 3 make the rect 1.5 times as wide.
		spriteRectSize.x *= (render.sprite.bounds.size.x / defaultSpriteBoundsX);
		spriteRect.sizeDelta = spriteRectSize;



		// Loops until the object is deactivated, restarting at frame 0 after the last walk image.
		while (true) {

			render.sprite = dataManager.instance.loadSprite (contentsType.chara,
				dataManager.instance.charaSprite.chara[
					dataManager.instance.charaState.param [charaID].sprite].walkImgName[count]);

			count++;
			if (count == max) count = 0;

			yield return waitTime;
		}
	}

	/// <summary>
	/// Both labels are reset so the next setCharaID starts from a known state.
	/// </summary>
	public void finishAnime(){

		//ゲームオブジェクトを利用しているのでfalseにしておく
		txt.SetActive (false);
		newObj.SetActive (false);
		gameObject.SetActive (false);
	}
}

/*
 * Shows the coin pickup effect by re-enabling this object, then hides it again 2.5 seconds later.
 */
using UnityEngine;
using System.Collections;

// ふれるとお金の獲得エフェクトをする処理
public class field_coinEffect : MonoBehaviour{
	// 出す処理
	public void StartAnime(){
		// Turning the object off first makes it go through a fresh enable even when it is already
		// showing.
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		StartCoroutine(finishAnime());
	}
	// 時間で消す処理
	private IEnumerator finishAnime(){
		yield return new WaitForSeconds(2.5f);
		gameObject.SetActive(false);
	}
}

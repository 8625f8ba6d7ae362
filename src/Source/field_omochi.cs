/*
 * Shows the omochi in a pose chosen from inspector settings, and lets a tap pay out a money reward
 * once. Its collider starts disabled and is enabled only after the app has been closed for more
 * than 320 seconds, either at start (when this is not the first access) or on resume. show picks a
 * setting, and startAnime applies the sprite or frame animation, position and sorting layer. A tap
 * disables the collider again, credits gameManager.OmochiGetMoney, and shows an effect above the
 * omochi for two seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System;

public class field_omochi : paraparaAnime,IPointerClickHandler {
	[SerializeField]
	private omochiAnimeSetting[] animSetting = default(omochiAnimeSetting[]);
	[Serializable]
	struct omochiAnimeSetting {
		[SerializeField]
		public string name;
		public float speed;
		public int intervalCount;
		public float interval;
		public  bool  useAnime;
		public Vector3 pos;
		public  string sortingLayer;
	}
	[SerializeField]
	private omochiAnimeSetting sleepSetting = default(omochiAnimeSetting);
	[SerializeField]
	private omochiAnimeSetting isShowChikuwaAfterSetting = default(omochiAnimeSetting);	

	[SerializeField]
	private GameObject omochi = default(GameObject);
	[SerializeField]
	private GameObject effect = default(GameObject);
	[SerializeField]
	private GameObject fieldGetMoneyWrap = default(GameObject);
	[SerializeField]
	private field_howGetMoney fieldGetMoney = default(field_howGetMoney);

	/// <summary>
	/// One wait object is cached and reused by every tap.
	/// </summary>
	private WaitForSeconds waitTime = new WaitForSeconds (2f);


	void Start () {
		GetComponent<BoxCollider2D> ().enabled = false;
		if (dataManager.instance.isFirstAcessApp == false && gameManager.instance.closeToOpenSeconds > 320) {
			GetComponent<BoxCollider2D> ().enabled = true;
		}
	}

	void OnApplicationPause(bool isPause){
		// Pausing never disables the collider; resuming after a long absence only re-enables it.
		if (isPause == false && gameManager.instance.closeToOpenSeconds > 320) {
			GetComponent<BoxCollider2D> ().enabled = true;
		}
	}

	public void show(bool isOmochiAndChikuwa,bool isShowChikuwa = false){
		if (isOmochiAndChikuwa) {
			startAnime (sleepSetting);
		} 
		else if (isShowChikuwa) {
			startAnime (isShowChikuwaAfterSetting);
		} else {
			// With three settings, index is 2 normally and 1 for an empty room name or room1.
			var index = animSetting.Length - 1; 
			if (string.IsNullOrEmpty (dataManager.instance.saveObj.roomSpriteName) || dataManager.instance.saveObj.roomSpriteName == "room1") {
				index -= 1;
			}
			startAnime (animSetting [index]);
		}
	}

	private void startAnime(omochiAnimeSetting animation){
		// With useAnime set, the named sprite is loaded as slices and played with the speed and
		// interval values; otherwise one static sprite is shown.
		if (animation.useAnime) {
			_startAnime (
				dataManager.instance.loadSliceSprite (contentsType.omochi, animation.name),
				animation.speed,
				animation.intervalCount,
				animation.interval
			);
		} else {
			render.sprite = dataManager.instance.loadSprite (contentsType.omochi, animation.name);
		}

		// z follows y so that lower poses get a smaller z: y = -2 gives z = -0.04.
		transform.position = new Vector3 (animation.pos.x, animation.pos.y, (animation.pos.y * 0.02f));
		render.sortingLayerName = animation.sortingLayer;
	}

	public void OnPointerClick(PointerEventData eventData){
		// Disabling the collider first makes the reward pay once until it is enabled again.
		GetComponent<BoxCollider2D> ().enabled = false;
		var omochiPos = omochi.transform.position;
		omochiPos.y += 1.5f;
		fieldGetMoneyWrap.transform.position = omochiPos;
		effect.SetActive (true);
		StartCoroutine (delayClick());
		soundManager.instance.PlaySe("get_present",soundManger_clipState.SE);
	}
	private IEnumerator delayClick(){
		// Money is added and displayed as soon as the coroutine starts; only hiding the effect
		// waits the two seconds.
		gameManager.instance.addAndShowMoney (gameManager.instance.OmochiGetMoney,false);
		fieldGetMoney.howGetMoney (gameManager.instance.OmochiGetMoney);
		yield return waitTime;  
		effect.SetActive (false);
	}

	/// <summary>
	/// Unity calls this when the renderer stops being visible to every camera, and the whole object
	/// is destroyed.
	/// </summary>
	void OnBecameInvisible () {
		Destroy (this.gameObject);
	}
}

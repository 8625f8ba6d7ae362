/*
 * Shows a tappable present that offers coins for watching a rewarded video ad. The present and its
 * collider stay hidden until the ad manager reports a loaded video. A tap opens a yes/no box:
 * declining destroys the object, and accepting sets isTapMe and shows the video. The reward and
 * close events arrive separately, so admobEvent only sets flags, and Update grants the coins once
 * both have arrived.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class field_present : MonoBehaviour , IPointerClickHandler {
	[SerializeField]
	private GameObject present = default(GameObject);
	[SerializeField]
	private GameObject effect = default(GameObject);
	[SerializeField]
	private BoxCollider2D col = default(BoxCollider2D);
	[SerializeField]
	private GameObject fieldGetMoneyWrap = default(GameObject);
	[SerializeField]
	private field_howGetMoney fieldGetMoney = default(field_howGetMoney);


	private bool endVideoAd = false;
	private bool closedVideoAd = false;
	private bool isTapMe = false;

	void Awake () {
		// Z follows Y, e.g. y = 5 gives z = 0.1, so depth tracks screen height.
		transform.position = new Vector3(transform.position.x,transform.position.y,(transform.position.y * 0.02f));
		admobManager.instance.admobEvent.AddListener(admobEvent);
		// With no video ready, the present stays hidden until a loaded event re-enables it.
		if (admobManager.instance.isloadedVideo () == false) {
			col.enabled = false;
			present.SetActive (false);
			admobManager.instance.loadVideo ();
		}
	}

	/// <summary>
	/// Replaces the serialized references with ones supplied at runtime.
	/// </summary>
	public void init(GameObject fieldGetMoneyWrap,field_howGetMoney fieldGetMoney){
		this.fieldGetMoneyWrap = fieldGetMoneyWrap;
		this.fieldGetMoney = fieldGetMoney;
	}

	void Update ()	{
		// Both flags are required and are cleared before granting, so the coins are added once.
		if (endVideoAd && closedVideoAd) {
			isTapMe = false;
			endVideoAd = false;
			closedVideoAd = false;
			fnishVideoAdAddCoin ();
		}
	}

	public void OnPointerClick(PointerEventData eventData){
		if (col.enabled == false) {
			return;
		}
		// Disabling the collider first blocks repeated taps while the dialog is open.
		col.enabled = false;

		yesNobox.instance.setText (string.Format("動画を見ると\n<size=22>{0}コイン</size>\n貰えます",gameManager.instance.PresentGetMoney),"みる","みない");
		yesNobox.instance.setEvent (()=>{
			isTapMe = true;
			admobManager.instance.showVideo();
		},()=>{
			admobManager.instance.admobEvent.RemoveListener(admobEvent);
			Destroy(this.gameObject);
		});
		yesNobox.instance.setActive (true);
	}

	private void fnishVideoAdAddCoin(){
		StartCoroutine (_FnishVideoAdAddCoin());
	}
	private IEnumerator _FnishVideoAdAddCoin(){ 
		yield return new WaitForSeconds (0.5f);
		// The listener is removed here because the object is destroyed two seconds later.
		admobManager.instance.admobEvent.RemoveListener(admobEvent);
		soundManager.instance.PlaySe("get_present",soundManger_clipState.SE);
		var fieldGetMoneyPos = present.transform.position;
		// The coin display is placed 1.5 units above the present.
		fieldGetMoneyPos.y += 1.5f;
		fieldGetMoneyWrap.transform.position = fieldGetMoneyPos;
		effect.SetActive (true);
		present.SetActive (false);
		StartCoroutine (delayClick());
 
	}

	private WaitForSeconds waitTime = new WaitForSeconds (2f);
	private IEnumerator delayClick(){
		gameManager.instance.addAndShowMoney (gameManager.instance.PresentGetMoney,false);
		fieldGetMoney.howGetMoney (gameManager.instance.PresentGetMoney);
		yield return waitTime;  
		effect.SetActive (false);
		Destroy(this.gameObject);
	}

	private void admobEvent(admob_type type,admob_state state){
		if (type == admob_type.video && state == admob_state.loaded) {
			col.enabled = true;
			present.SetActive (true);
		}
		// Before the player accepts, a closed video hides the present again; reward and close only
		// count after the tap.
		if (!isTapMe) {
			if (type == admob_type.video && state == admob_state.closed) {
				col.enabled = false;
				present.SetActive (false);
			}
			return;
		}
		if (type == admob_type.video && state == admob_state.reword) {
			endVideoAd = true;
		}
		if( type == admob_type.video && state == admob_state.closed){
			closedVideoAd = true;
		}
	}
}

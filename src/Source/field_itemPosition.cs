/*
 * Manages one field slot where an item can be placed and characters come to play with it.
 * Characters are reserved either into this slot's own chara or into the attached waiting fieldPos,
 * then walked through queued points to enablePos or the waiting point. On trigger entry the
 * character is hidden, the item animates, and a coroutine counts PlayTime before releasing the
 * character to the finish route, showing the coin price and promoting any waiting character.
 * setItem and resetItemAndAllChara keep the save data's hasItemPos map and fieldSean's position
 * registry in step, and time-stop events pause and resume the play coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class field_itemPosition : fieldPos, IPointerClickHandler {
	public int itemID { get; private set; }
	public int positionID;
	[SerializeField]
	private  float playWaitResume = default(float);//再生後、次のチャラがくるまで
	[SerializeField]
	private GameObject waiting = default(GameObject);
	private GameObject item;
	[SerializeField]
	private Transform startMove = default(Transform);
	[SerializeField]
	private field_itemManager itemPosManager = default(field_itemManager);
	[SerializeField]
	private GameObject enablePos = default(GameObject);
	[SerializeField]
	private field_itemPosCoinBox coinBoxBalloon = default(field_itemPosCoinBox);
	[SerializeField]
	private GameObject[] itemTransit = default(GameObject[]);
	public GameObject[] finishTransitPos = default(GameObject[]);
	private fieldPos waitingScript;
	private field_item itemScript;
	private bool userAction;
	private WaitForSeconds nextWaitingCharaWaitTime;
	private Coroutine moveCharaCorutine = default(Coroutine);
	private IEnumerator moveCharaIenumrator = default(IEnumerator);

	public override void Awake(){
		base.Awake ();//親クラスのawakeを実行
		// The resume wait is built only for a positive playWaitResume; otherwise it stays null,
		// and yielding null in the coroutine waits just one frame.
		if (playWaitResume > 0) {
			nextWaitingCharaWaitTime = new WaitForSeconds (playWaitResume);
		}
		waitingScript = waiting.GetComponent<fieldPos>();
		// Z follows Y so depth order tracks screen height: y = 5 gives z = 0.1, y = -10 gives z =
		// -0.2.
		transform.position = new Vector3(transform.position.x,transform.position.y,(transform.position.y * 0.02f));
		// Subscribed once here; stopTime pauses or resumes the play coroutine when the game's time
		// stops or restarts.
		gameManager.instance.stopTimeEvent.AddListener (stopTime);
		// The marker stays hidden until showEnablePosition is called by the player's action.
		enablePos.SetActive (false);
	}

	public void setItem(int _itemID){
		itemID = _itemID;
		item = Instantiate (itemPosManager.item, itemPosManager.item.transform.position, Quaternion.identity) as GameObject;
		itemScript = item.GetComponent<field_item> ();
		itemScript.setItemID(itemID);
		item.transform.SetParent (transform, false);
		// The slot-to-item mapping is saved under positionID; resetItemAndAllChara removes the
		// same key.
		dataManager.instance.saveObj.hasItemPos [positionID] = itemID;
		fieldSean.instance.setPositionToChara (itemID);
		// A price shown before any item existed was accumulated in ifFirstLoadNullItem; it is
		// flushed to the balloon now that itemScript is set.
		if (ifFirstLoadNullItem > 0) {
			showPrice(ifFirstLoadNullItem);
			ifFirstLoadNullItem = 0;
		}
	}
	//ここでは予約だけする
	public bool setAndStartMoveChara(GameObject _chara,string _charaID,GameObject[] goItemTransitPos){ //次来るチャラをセット
 
		chara charaScript = _chara.GetComponent<chara> ();
		if (chara == null) {
			chara = _chara;
			charaID = _charaID;
			if (goItemTransitPos != null) {
				//本来はチャラが来る順番にitemの移動地点を指定してもいいが、指定しずらいので最初のチャラの移動先で予約
				startMoveChara(_chara,goItemTransitPos[0].transform.position);
				for (int i = 1; i < goItemTransitPos.Length; i++) {
					charaScript.addNextPosition (goItemTransitPos [i].transform.position);
				}
				if (itemTransit.Length > 0) {
					for (int i = 0; i < itemTransit.Length; i++) {
						charaScript.addNextPosition (itemTransit [i].transform.position);
					}
				}
				charaScript.addNextPosition (enablePos.transform.position);
				
			} else if (itemTransit.Length > 0) {
					startMoveChara(_chara,itemTransit[0].transform.position);
					for (int i = 1; i < itemTransit.Length; i++) {
						charaScript.addNextPosition (itemTransit [i].transform.position);
					}
					charaScript.addNextPosition (enablePos.transform.position);
			} else {
				startMoveChara(_chara,enablePos.transform.position);
			}
				
		}
		return chara != null;//予約出来たらtrue
	}

	//ここでは予約だけする
	public bool setAndStartMoveCharaWaiting(GameObject _chara,string _charaID,GameObject[] goItemTransitPos) {
		chara charaScript = _chara.GetComponent<chara> ();
		if (waitingScript.chara == null) {
			waitingScript.chara = _chara;
			waitingScript.charaID = _charaID;
			if (goItemTransitPos != null) {
				startMoveChara(_chara,goItemTransitPos[0].transform.position);
				for (int i = 1; i < goItemTransitPos.Length; i++) {
					charaScript.addNextPosition (goItemTransitPos [i].transform.position);
				}
				if (itemTransit.Length > 0) {
					for (int i = 0; i < itemTransit.Length; i++) {
						charaScript.addNextPosition (itemTransit [i].transform.position);
					}
				}
				charaScript.addNextPosition (waiting.transform.position);
			} else if (itemTransit.Length > 0) {
				startMoveChara(_chara,itemTransit[0].transform.position);
				for (int i = 1; i < itemTransit.Length; i++) {
					charaScript.addNextPosition (itemTransit [i].transform.position);
				}
				charaScript.addNextPosition (waiting.transform.position);
			} else {
				startMoveChara(_chara,waiting.transform.position);
			}
		}
		return waitingScript.chara != null;//予約出来たらtrue
	}

	//位置にチャラが来たら再生
	protected override void OnTriggerEnter2D(Collider2D collider) {
		base.OnTriggerEnter2D(collider);
		// Only the character whose checkMyID matches the reserved charaID is captured. It is
		// hidden, and its queued points are cleared so it does not resume the old route when
		// reactivated.
		if(collider.tag == "chara" && collider.gameObject.GetComponent<chara>().checkMyID == charaID) {
			chara = collider.gameObject;
			var c = chara.GetComponent<chara>();
			chara.SetActive(false);
			c.clearAllNextPosition();
			itemScript.startAnime (c.CharaID);
			// Both the enumerator and the Coroutine handle are kept, so stopTime can pause and
			// resume the coroutine and the reset methods can stop it.
			moveCharaCorutine = StartCoroutine (moveCharaIenumrator = playWaitAndComWaitPosChara());
		}
	}

	private WaitForSeconds waitTime = new WaitForSeconds (1f);
	private IEnumerator playWaitAndComWaitPosChara(){
		// Counts down in one-second ticks. With PlayTime 3 the value drops 3→2→1→0 over three
		// ticks, and the fourth tick ends play, so play lasts about four seconds.
		var waitSecons = fieldSean.instance.PlayTime;
		while (true) {
			yield return waitTime;
			if (waitSecons > 0) {
				waitSecons -= 1;
				continue;
			}
			itemScript.stopAnime ();
			if (chara != null) {
				// The character reappears at startMove and is handed to the manager for its finish
				// route; the item's price is shown once per completed play.
				chara.transform.position = startMove.position;
				chara.SetActive (true);
				itemPosManager.goFinishPosition (chara, positionID, isMoveFinish);
				showPrice (itemScript.Money);
			}
			init ();
			// Promotes the waiting character into this slot. After the resume wait, a character
			// that already reached the waiting point is started toward enablePos; otherwise
			// enablePos is appended to its queue so it continues past the waiting point.
			if (waitingScript.chara != null) {//次来るチャラが居るとき
				chara = waitingScript.chara;
				charaID = waitingScript.charaID;
				yield return nextWaitingCharaWaitTime;
				if(waitingScript.isMoveFinish) {
					waitingScript.startMoveChara (chara,enablePos.transform.position);
				} else {
					chara.GetComponent<chara> ().addNextPosition (enablePos.transform.position);
				}
				waitingScript.init ();
			}
			// Clearing both handles makes stopTime a no-op once play has finished.
			moveCharaIenumrator = null;
			moveCharaCorutine = null;
			yield break;
		}
	}

	private void stopTime(bool isStop){
		// Restarting the same enumerator continues from its last yield rather than from the
		// beginning, so the remaining countdown is kept across a pause.
		if(moveCharaIenumrator == null || moveCharaCorutine == null){
			return;
		}
		if (isStop) {
			StopCoroutine (moveCharaIenumrator);
		} else {
			moveCharaCorutine = StartCoroutine (moveCharaIenumrator);
		}
	}


	//return chara count
	public int hasAndWaitCharaCount(){
		// The result is 0, 1 or 2: the current character plus the waiting one.
		int count = 0;
		if (chara != null) {
			count += 1;
		} 
		if (waitingScript.chara != null) {
			count += 1;
		}
		return count;
	}

	public void beforeHasLoadCharaPriceCount(int charaCount){
		if (charaCount <= 0) {
			return;
		}
		// The combined price for loaded characters, e.g. Money 50 with charaCount 2 shows 100.
		showPrice (itemScript.Money * charaCount);
	}

	private int ifFirstLoadNullItem = 0;
	public void showPrice(int price){
		// Prices that arrive before an item exists accumulate, e.g. 30 then 20 stores 50, and
		// setItem shows that sum once.
		if (price <= 0) {
			return;
		}
		if (itemScript == null) {
			ifFirstLoadNullItem += price;
			return;
		}
		coinBoxBalloon.showPrice (price);
	}

	//return  chara == null
	public bool notHasChara(int charaID){
		// Returns false when no item is placed. If a positive charaID is asked for and the present
		// character has CharaID 0, that character is evicted: play stops, it is released to its
		// finish route (shown and paid only if it had finished moving), and the slot is cleared,
		// so the call returns true.
		if (item == null) {
			return false;
		}

		if (chara == null) {
			return true;
		}
		if (charaID > 0 && chara.GetComponent<chara>().CharaID == 0) {
			if (moveCharaCorutine != null) {		
				StopCoroutine (moveCharaCorutine);
				moveCharaCorutine = null;
			}

			if (isMoveFinish) {
				itemScript.stopAnime ();
				chara.transform.position = startMove.position;
				chara.SetActive (true);
				showPrice (itemScript.Money);
			}
			itemPosManager.goFinishPosition (chara, positionID, isMoveFinish);
			init ();
		}
		return chara == null;
	}

	//return  waitingScript.chara == null AND itemが存在 or チャラがお持ち予定ではなくなったかどうか isMoveFinish
	public bool notHasCharaWaiting(int charaID){
		// Same eviction rule as notHasChara, applied to the waiting character, without touching
		// the play coroutine or showing a price.
		if (item == null) {
			return false;
		}

		if (waitingScript.chara == null) {	
			return true;
		}
		if (charaID > 0 && waitingScript.chara.GetComponent<chara>().CharaID == 0) {
			itemPosManager.goFinishPosition (waitingScript.chara, positionID, waitingScript.isMoveFinish);
			waitingScript.init ();
		}
		return waitingScript.chara == null;
	}


	//return 鞄があるか && 今後やってくるキャラが自分のところに来たら遊んでってくれるかどうか
	public bool canDoSetChara(int charaID){

		if (item == null) {
			return false;
		}
		// True only when an item exists and charaID appears in its PlayCharaID list.
		int index = System.Array.IndexOf (itemScript.PlayCharaID, charaID);
		return index >= 0;
	}

	//プレイヤーが操作ボタンを押してスロットから来るチャラをセットしにここに来るよーってしたとき
	public void showEnablePosition(){
		// userAction gates OnPointerClick, so taps place an item only while the marker is shown.
		userAction = true;
		enablePos.SetActive (true);
	}

	//プレイヤーがセットするのやめて逃げた
	public void hideEnablePosition(){
		userAction = false;
		enablePos.SetActive (false);
	}

	//チャラがセットされてるかどうか
	public bool hasItemID(int itemID){
		return (item != null) && item.GetComponent<field_item> ().ItemID == itemID;
	}

	public void disableItem(int itemID){
		// A mismatched itemID is only logged; the removal still proceeds.
		if (item != null && itemScript.ItemID != itemID) {
			Debug.LogError ("field_itemPosition disableItem itemIDが違うよ");
		}
		commentManager.instance.showEvent(commentEvent.removeItem,contentsType.item,0);
		resetItemAndAllChara ();
	}

	/// <summary>
	/// Stops play through both handles, releases the current and waiting characters to their finish
	/// routes, and then, if an item exists, removes it from save data and fieldSean, marks it
	/// DISABLE, destroys it and sets itemID to -1. With no item, only the character release and the
	/// coin animation run.
	/// </summary>
	public void resetItemAndAllChara(){
		if (moveCharaIenumrator != null) {		
			StopCoroutine (moveCharaIenumrator);
			moveCharaIenumrator = null;
		}
		if (moveCharaCorutine != null) {		
			StopCoroutine (moveCharaCorutine);
			moveCharaCorutine = null;
		}

		if (chara != null) {
			chara.SetActive (true);
			itemPosManager.goFinishPosition (chara, positionID, isMoveFinish);
			init ();
		}
		if(waitingScript.chara != null) {
			itemPosManager.goFinishPosition (waitingScript.chara, positionID, waitingScript.isMoveFinish);
			waitingScript.init ();
		}

		if (item != null) {
			dataManager.instance.saveObj.hasItemPos.Remove (positionID);
			fieldSean.instance.removePositionToChara (itemScript.ItemID);
			dataManager.instance.saveObj.itemSituation [itemScript.ItemID] = itemSituation.DISABLE;
			Destroy (item);
			item = null;
			itemScript = null;
			itemID = -1;
		}
		coinBoxBalloon.clickGoCoinAnime ();
	}

	/// <summary>
	/// Destroys up to maxCount characters, current one first, showing the item price for each. With
	/// maxCount 1 and both slots filled, the current character is destroyed, the waiting one is
	/// promoted and redirected to enablePos, and 1 is returned. With maxCount 2, both are destroyed
	/// and 2 is returned.
	/// </summary>
	public int destroyChara(int maxCount){
		if (maxCount <= 0) {
			return 0;
		}
		int removeCount = 0;
		if (moveCharaIenumrator != null) {		
			StopCoroutine (moveCharaIenumrator);
			moveCharaIenumrator = null;
		}
		if (moveCharaCorutine != null) {		
			StopCoroutine (moveCharaCorutine);
			moveCharaCorutine = null;
		}
		if (chara != null) {	
			var charaScript = chara.GetComponent<chara> ();
			charaScript.destroyChara ();
			showPrice (itemScript.Money);
			init ();
			if (item != null) {	
				itemScript.stopAnime ();
			}
			removeCount++;
		}
		if (removeCount == maxCount) {
			if (waitingScript.chara != null) {//次来るチャラが居るとき
				chara = waitingScript.chara;
				charaID = waitingScript.charaID;
				if(waitingScript.isMoveFinish) {
					waitingScript.startMoveChara (chara,enablePos.transform.position);
				} else {
					chara.GetComponent<chara> ().clearNextLastAndAddPosition (enablePos.transform.position);
				}
				waitingScript.init ();
			}
			return removeCount;
		}
		if (waitingScript.chara != null) {
			var waittingCharaScript = waitingScript.chara.GetComponent<chara> ();
			waittingCharaScript.destroyChara ();
			showPrice (itemScript.Money);
			waitingScript.init ();
			removeCount++;
		}
		return removeCount;

	}



	//position をタップして
	public void OnPointerClick(PointerEventData eventData){
		if (userAction == false) {
			return;
		}
		soundManager.instance.PlaySe("set_item",soundManger_clipState.SE);
		//同じポジションに違うアイテムがセットされてたら倒す
		resetItemAndAllChara ();
		// Places the manager's selected item; the reset just before releases characters and clears
		// any earlier item from save data.
		setItem (itemPosManager.itemID);

		if (!dataManager.instance.saveObj.hasTutorial) {
			commentManager.instance.showEvent(commentEvent.setItem,contentsType.item,itemPosManager.itemID);
		}
		gameManager.instance.tutorial (tutorialType.setItem, itemPosManager.itemID);
		itemPosManager.hideCanDoSetItemPos (); //このアイテムを置きに来るよってしてたチャラがいるかもしれないので置きに来るよって告げているチャラには考え直してもらう
	}
}

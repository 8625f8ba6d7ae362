/*
 * Places customer characters at item positions and restores saved items into those positions.
 * Awake numbers each position by its array index and sets the saved item on each saved key. Start
 * and load spread a stored play count across the positions that hold items, and load first removes
 * characters for the time spent closed. An arriving character goes to the first accepting position
 * with a free main slot, then to one with a free waiting slot, and otherwise along the finish
 * route and off screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// お客さんを各ポジションに監視して移動する処理
// フィールド時に移動した際に各アイテムポジションも合わせて移動する処理
public class field_itemManager : MonoBehaviour{
	/// <summary>
	/// The index in this array is the position ID used as the key for saved items.
	/// </summary>
	[SerializeField]
	private field_itemPosition[] positions;
	/// <summary>
	/// These waypoints follow the finish route for a character that found no position.
	/// </summary>
	[SerializeField]
	private GameObject[] noPosition;

	// アイテムのプレハブ
	public GameObject item;

	// アイテムを設置しているポジション
	private List<int> hasItems;

	// 前と後ろの差異を少し出し間違いを起こさせないようする処理
	private Vector3 startMoveOffset = new Vector3(-1f, 0.5f, 0f);

	// 0: 上の部分
	// 1: 下の部分
	// 2: 総合ポジション
	private int[] itemCountForPosition = new int[]{3, 10, 0};

	// アイテムIDの取得。
	// 要はaddIntemのボタンクリックした際にどんだけ高いボタンを押したかのフラグ
	public int itemID{ get; set; }

	private void Awake(){
		// Entry 2 becomes the full count, so a moveAndZoom of 2 uses every position while 0 and 1
		// cap it at 3 and 10. With 12 positions and moveAndZoom 1, only indexes 0 to 9 are used.
		itemCountForPosition[2] = positions.Length;
		for(int i=0; i<positions.Length; i++){
			positions[i].positionID = i;
		}

		// -1 means no item is being placed; showCanDoSetItemPos and clickStoreBtnEvent check for
		// it.
		itemID = -1;
		hasItems = new List<int>(dataManager.instance.saveObj.hasItemPos.Keys);
		// 保存されているアイテムを各ポジションに設置する
		for(int i=0; i<hasItems.Count; i++){
			positions[hasItems[i]].setItem(dataManager.instance.saveObj.hasItemPos[hasItems[i]]);
		}
	}

	private IEnumerator Start(){
		// プレイ回数を各アイテムに振り分ける
		if (fieldSean.instance.CTP_playItemCount > 0) {
			// For example, 7 plays over 3 items gives amari 1 and perItem 2, so the first saved
			// position gets 3 and each other gets 2. There must be at least one saved item,
			// because the count is a divisor.
			int amari = fieldSean.instance.CTP_playItemCount % dataManager.instance.saveObj.hasItemPos.Count;
			int perItem = (fieldSean.instance.CTP_playItemCount - amari) / dataManager.instance.saveObj.hasItemPos.Count;
			for(int i=0; i<hasItems.Count; i++){
				if(i == 0 && amari > 0){
					positions[hasItems[i]].beforeHasLoadCharaPriceCount(perItem + amari);
				}else{
					positions[hasItems[i]].beforeHasLoadCharaPriceCount(perItem);
				}
				// The method yields one frame per position to spread the work.
				yield return null;
			}
		}

		hasItems.Clear();
	}

	// ファイルを読み込んだ際に呼び出される。
	public IEnumerator load(){
		// 夜残し食いの消去
		if(gameManager.instance.closeToOpenSeconds > 0 && dataManager.instance.saveObj.hasItemPos.Count > 0){
			// This is the number of play cycles that fit in the closed time: 3600 seconds with a
			// PlayTime of 600 gives 6. Each destroyChara reports how many cycles it used, and the
			// rest carry over to the next position.
			int totalCount = Mathf.FloorToInt(gameManager.instance.closeToOpenSeconds / fieldSean.instance.PlayTime);
			foreach(int posID in dataManager.instance.saveObj.hasItemPos.Keys){
				if(totalCount <= 0){
					break;
				}
				// あればする
				totalCount -= positions[posID].destroyChara(totalCount);
				yield return null;
			}
		}

		// プレイ回数を各アイテムに振り分ける
		if (fieldSean.instance.CTP_playItemCount > 0) {
			// This local list is separate from the field that Start clears.
			List<int> hasItems = new List<int>(dataManager.instance.saveObj.hasItemPos.Keys);
			int amari = fieldSean.instance.CTP_playItemCount % dataManager.instance.saveObj.hasItemPos.Count;
			int perItem = (fieldSean.instance.CTP_playItemCount - amari) / dataManager.instance.saveObj.hasItemPos.Count;
			for(int i=0; i<hasItems.Count; i++){
				// Unlike Start, this always gives the first position perItem plus amari, which is
				// the same value when amari is 0.
				if(i == 0){
					positions[hasItems[i]].beforeHasLoadCharaPriceCount(perItem + amari);
				}else{
					positions[hasItems[i]].beforeHasLoadCharaPriceCount(perItem);
				}
				yield return null;
			}
		}
	}

	// お客さんを設置するか設置位置から離れるそれを計算して一番前の空いているポジションにつかせるか、離させる処理。
	public void setCharaAndMoveToPosition(GameObject chara, string charaID, int orderLayer, GameObject[] goItemTransitPos, GameObject[] finishTransitPos){
		if(chara == null){
			return;
		}
		chara charaScript = chara.GetComponent<chara>();
		// The first pass takes the first accepting position whose main slot is free for this
		// character.
		for(int i=0; i<itemCountForPosition[dataManager.instance.saveObj.moveAndZoom]; i++){
			if(!positions[i].canDoSetChara(charaScript.CharaID)){
				continue;
			}
			if(positions[i].notHasChara(charaScript.CharaID)){
				// inOrOut -> 1: 入る 0: 出る
				positions[i].setAndStartMoveChara(chara, charaID, dataManager.instance.itemState.param[positions[i].itemID].inOrOut == 1 ? goItemTransitPos : finishTransitPos);
				return;
			}
		}

		// This second pass runs only when no main slot was free, and it fills a waiting slot
		// instead.
		for(int i=0; i<itemCountForPosition[dataManager.instance.saveObj.moveAndZoom]; i++){
			if(!positions[i].canDoSetChara(charaScript.CharaID)){
				continue;
			}

			if(positions[i].notHasCharaWaiting(charaScript.CharaID)){
				positions[i].setAndStartMoveCharaWaiting(chara, charaID, dataManager.instance.itemState.param[positions[i].itemID].inOrOut == 1 ? goItemTransitPos : finishTransitPos);
				return;
			}
		}

		// With no slot, the character walks the finish route, with its first point offset. It then
		// walks the noPosition points and is destroyed once off screen.
		charaScript.startMove(finishTransitPos[0].transform.position + startMoveOffset);
		for(int i=1; i<finishTransitPos.Length; i++){
			charaScript.addNextPosition(finishTransitPos[i].transform.position);
		}
		for(int i=0; i<noPosition.Length; i++){
			charaScript.addNextPosition(noPosition[i].transform.position);
		}
		charaScript.outOfScreenDestroyChara();
	}

	// アイテムを帰れる事ができるなら帰らせて、最寄りの次のポジションに進む効果を出す処理。
	public void goFinishPosition(GameObject _chara, int positionID, bool isMoveFinish){
		chara charaScript = _chara.GetComponent<chara>();
		// 次に移動する場所に来ているかかうかの判定
		if(isMoveFinish){
			charaScript.clearAllNextPosition();
			for(int i=0; i<positions[positionID].finishTransitPos.Length; i++){
				if(i == 0){
					charaScript.startMove(positions[positionID].finishTransitPos[i].transform.position);
				}else{
					charaScript.addNextPosition(positions[positionID].finishTransitPos[i].transform.position);
				}
			}
		}else{
			for(int i=0; i<positions[positionID].finishTransitPos.Length; i++){
				if(i == 0){
					charaScript.clearNextLastAndAddPosition(positions[positionID].finishTransitPos[i].transform.position);
				}else{
					charaScript.addNextPosition(positions[positionID].finishTransitPos[i].transform.position);
				}
			}
		}
		charaScript.outOfScreenDestroyChara();
	}

	// アイテムを設置できるようにオブジェクトの表示をする処理
	public void showCanDoSetItemPos(int _itemID){
		itemID = _itemID;
		if(itemID == -1){
			Debug.LogError("field_itemManager itemIDが-1だよ。");
			return;
		}

		// Items with inOrOut 1 may go in positions 0 to 2. Other items go from 3 up to the active
		// count, such as 3 to 9 when moveAndZoom is 1.
		int startPosition = dataManager.instance.itemState.param[itemID].inOrOut == 1 ? 0 : 3;
		int endPosition = dataManager.instance.itemState.param[itemID].inOrOut == 1 ? 3 : itemCountForPosition[dataManager.instance.saveObj.moveAndZoom];
		for(int i=startPosition; i<endPosition; i++){
			positions[i].showEnablePosition();
		}
	}

	// アイテムを設置できるようにオブジェクトの非表示をする処理
	public void hideCanDoSetItemPos(){
		itemID = -1;
		for(int i=0; i<itemCountForPosition[dataManager.instance.saveObj.moveAndZoom]; i++){
			positions[i].hideEnablePosition();
		}
	}

	// desable ボタン同等のアクションを実行させる処理
	public void disableItemPos(int _itemID){
		for(int i=0; i<itemCountForPosition[dataManager.instance.saveObj.moveAndZoom]; i++){
			// Only the first position holding the item is disabled, and the sound plays once.
			if(positions[i].hasItemID(_itemID)){
				positions[i].disableItem(_itemID);
				soundManager.instance.PlaySe("disable_item", soundManger_clipState.SE);
				break;
			}
		}
	}

	// お店のデスポーザブルボタンを押した際に呼ばれる処理
	public void clickStoreBtnEvent(){
		if(itemID == -1){
			return;
		}
		// This marks the item being placed as disabled in the save data and ends placement mode.
		dataManager.instance.saveObj.itemSituation[itemID] = itemSituation.DISABLE;
		hideCanDoSetItemPos();
	}
}

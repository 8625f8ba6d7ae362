/*
 * Applies items from the second item table to the scene. Awake restores the saved room sprite.
 * setAction acts on the item's type. A food item adds tables through foodManager. A table item
 * swaps the room sprite, disables every other set table, saves the sprite name and recomputes
 * roomAddFlyerTime. A field item moves and zooms the camera and saves that setting. Start makes a
 * one-time pass, guarded by PlayerPrefs, that reapplies the camera for field items marked DISABLE.
 */
using System.Collections.Generic;
using UnityEngine;

// ご飯などの設置処理
public class field_itemManagerFor2 : MonoBehaviour{
	[SerializeField]
	private field_setFood foodManager;
	// 部屋の画像
	[SerializeField]
	private SpriteRenderer room;
	[SerializeField]
	private field_cameraDandP zoomAndMoveManager;
	// 設置したフィールドの管理
	private int beforeRoomID;

    // ミス対策でーーー
    private static readonly string bugFixFlag = "field_itemManagerFor2_bugFixFlag";

	private void Awake(){
		// 設定したものがあるかをチェック
		if(!string.IsNullOrEmpty(dataManager.instance.saveObj.roomSpriteName)){
			// 画像の設定
			room.sprite = dataManager.instance.loadSprite(contentsType.item2, dataManager.instance.saveObj.roomSpriteName);
		}else{
			// With no saved name the room shows no sprite.
			room.sprite = null;
		}
	}

	// ミス対策でーーー
    private void Start(){
        // The flag is set after the loop, so the pass runs only once on a device.
        if(!PlayerPrefs.HasKey(bugFixFlag)){
            // ディクショナリー型を回して位置取得
			foreach(KeyValuePair<int, itemSituation> kvp in dataManager.instance.saveObj.itemSituationFor2){
				if(dataManager.instance.itemStateFor2.param[kvp.Key].type != (int)item2Mode.field){
					continue;
				}
				// 無効になっているかどうかを判定する。
				if (kvp.Value == itemSituation.DISABLE) {
					dataManager.instance.saveObj.moveAndZoom = dataManager.instance.itemStateFor2.param[kvp.Key].count;
					zoomAndMoveManager.moveAndMaxZoom(dataManager.instance.itemStateFor2.param[kvp.Key].count);
				}
			}
            PlayerPrefs.SetInt(bugFixFlag, 1);
        }
    }

	// アクションを加える処理。
	public void setAction(int itemID){
		switch (dataManager.instance.itemStateFor2.param [itemID].type) {
		// お皿
		case (int)item2Mode.food:
			foodManager.setTable (dataManager.instance.itemStateFor2.param [itemID].count, true);
			break;
		// テーブル
		case (int)item2Mode.table:
			// 画像の変更
			room.sprite = dataManager.instance.loadSprite (contentsType.item2, dataManager.instance.itemStateFor2.param [itemID].spriteImg);
			int setIndex = -1;
			// The keys are copied to a list first so entries can be reassigned inside the loop
			// without breaking an enumeration.
			List<int> roomKeyList = new List<int> (dataManager.instance.saveObj.itemSituationFor2.Keys);
			for (int i = 0; i < roomKeyList.Count; i++) {
				// Every other table that is set becomes DISABLE, which leaves at most one table
				// set: the one chosen here.
				if (dataManager.instance.saveObj.itemSituationFor2 [roomKeyList [i]] == itemSituation.SET && dataManager.instance.itemStateFor2.param [roomKeyList [i]].type == (int)item2Mode.table && itemID != roomKeyList [i]) {
					dataManager.instance.saveObj.itemSituationFor2 [roomKeyList [i]] = itemSituation.DISABLE;
				}
			}
			// 念の為保存
			dataManager.instance.saveObj.roomSpriteName = dataManager.instance.itemStateFor2.param [itemID].spriteImg;
			// 床が変わっったら獲得できるキャラが変わるシステムの処理
			dataManager.instance.saveObj.roomAddFlyerTime = 0;
			// Adds RoomAddFlyerTime once for each table entry, in table order, up to and including
			// the first entry with the chosen sprite. Choosing the third table gives 3 ×
			// RoomAddFlyerTime. If no entry matches, every table entry is counted.
			for (int i = 0; i < dataManager.instance.itemStateFor2.param.Count; i++) {
				if (dataManager.instance.itemStateFor2.param [i].type != (int)item2Mode.table) {
					continue;
				}
				dataManager.instance.saveObj.roomAddFlyerTime += gameManager.instance.RoomAddFlyerTime;
				if (dataManager.instance.itemStateFor2.param [i].spriteImg == dataManager.instance.itemStateFor2.param [itemID].spriteImg) {
					break;
				}
			}
			// 色々なレベルアップにようなものをチェック
			dataManager.instance.checkLevelUp (levelDataGoal.room, 1, true);
			break;
		// フィールド
		case (int)item2Mode.field:
			// カメラを移動させる処理を呼ぶ。
			dataManager.instance.saveObj.moveAndZoom = dataManager.instance.itemStateFor2.param [itemID].count;
			// カメラの移動とズーム
			zoomAndMoveManager.moveAndMaxZoom (dataManager.instance.itemStateFor2.param [itemID].count);
			// 色々なレベルアップにようなものをチェック
			dataManager.instance.checkLevelUp (levelDataGoal.field, 1, true);
			break;
		}
	}
}

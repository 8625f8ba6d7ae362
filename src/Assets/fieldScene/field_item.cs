/*
 * Represents one placed item. itemID indexes dataManager's item table for the sprite, the reward
 * and the character IDs that can use the item. startAnime plays the visiting character's frames
 * through paraparaAnime, and stopAnime puts back the still item sprite.
 */
using UnityEngine;

// 各アイテムごとの情報と実装処理。
public class field_item : paraparaAnime{
	public int itemID;

	public int ItemID{
		get{
			return itemID;
		}
	}
		

	// このアイテムが除去できるキャラID
	public int[] PlayCharaID{
		get{
			return dataManager.instance.itemState.param[itemID].playCharaID;
		}
	}

	// 報酬額
	public int Money{
		get{
			return dataManager.instance.itemState.param[itemID].money;
		}
	}

	// 設置指定があった際に呼ばれる処理、ますターID
	public void setItemID(int _itemID){
		// The sprite changes right away so the placed item shows its new look.
		itemID = _itemID;
		render.sprite = dataManager.instance.loadSprite(contentsType.item, dataManager.instance.itemState.param[itemID].spriteImg);
	}

	// お客さんが来た時のアニメーション
	public void startAnime(int charaID){
		// When charaID equals the sprite value of character entry 0, the item's own default
		// frames, indexed by itemID, are used. Otherwise the character's play frames, indexed by
		// charaID, are used.
		if(charaID == dataManager.instance.charaState.param[0].sprite){
			_startAnime(dataManager.instance.loadSprites(contentsType.chara, dataManager.instance.defaultCharaPlaySprite.play[itemID].spriteImgName), dataManager.instance.defaultCharaPlaySprite.play[itemID].playAnimeSpeed, dataManager.instance.defaultCharaPlaySprite.play[itemID].playMaxIntervalCount, dataManager.instance.defaultCharaPlaySprite.play[itemID].playInterval);
		}else{
			_startAnime(dataManager.instance.loadSprites(contentsType.chara, dataManager.instance.charaSprite.chara[charaID].playImgName), dataManager.instance.charaSprite.chara[charaID].playAnimeSpeed, dataManager.instance.charaSprite.chara[charaID].playMaxIntervalCount, dataManager.instance.charaSprite.chara[charaID].playInterval);
		}
	}

	// お客さんが満足したのでアニメーションを止める処理
	public void stopAnime(){
		// Passes the still item sprite to show once the animation ends.
		_stopAnime(dataManager.instance.loadSprite(contentsType.item, dataManager.instance.itemState.param[itemID].spriteImg));
	}
}

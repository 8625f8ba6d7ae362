/*
 * Hands out copies of one prefab under a parent, reactivating an inactive one before creating
 * another; setObjectPool must run first, since creation uses prefab and parent.transform.
 */
using UnityEngine;
using System.Collections.Generic;

// キャラやコインのオブジェクトプール
public class Pool : MonoBehaviour{
	// 生成するプレハブ
	private GameObject prefab;
	// 生成したオブジェクトの親
	private GameObject parent;
	// 生成したオブジェクト
	private List<GameObject> objects = new List<GameObject>();

	// プレハブと親を登録する
	public void setObjectPool(GameObject _prefab, GameObject _parent){
		prefab = _prefab;
		parent = _parent;
	}

	// 返された(非アクティブの)オブジェクトがあればアクティブにして使い回す、なければ生成する
	// アイテムで遊んでいる間隠れているキャラ(isFocusのまま)は返されていない
	public GameObject GetInstance(){
		foreach(GameObject obj in objects){
			chara c = obj.GetComponent<chara>();
			// Objects without a chara component only need to be inactive.
			if(!obj.activeSelf && (c == null || !c.isFocus)){
				obj.SetActive(true);
				return obj;
			}
		}
		GameObject newObj = Instantiate(prefab, parent.transform);
		objects.Add(newObj);
		return newObj;
	}
}

/*
 * One purchasable coin row in the store. A click reports this row's myID through btnClickAction,
 * which must be assigned before the first click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


//アプリ内通貨の購入コンテンツ
public class buyCoinContent : MonoBehaviour {
	//何番目のアイテムか
	[HideInInspector]
	public int myID;

	//メッセージ
	public Text itemNameTxt;

	//値段
	public Text itemPriceTxt;

	//クリックイベント用
	public Button btn;

	//データをロードする間は不可視に
	public GameObject loading;

	//購入触ったときに呼ばれる
	public UnityEngine.Events.UnityAction<int> btnClickAction;

	private void Awake(){
		//リスナーを追加
		btn.onClick.AddListener (() => {
			//このオブジェクトが何番目か
			//クリックで伝える
			btnClickAction.Invoke(myID);
		});
	}
}

/*
 * Holds a stage's uncollected money as pooled coin objects. setAndShowCoins adds a price to the
 * saved money and to the pending total, and drops that price near the box as 500, 100, 50 and 10
 * coins. A tap sends every active coin child flying to scorePos and moves the pending total into
 * the showPrice queue. After a delay scaled by distance, it plays the effect and credits the
 * oldest queued amount through the game manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

// ステージ画面のコイン箱
public class field_coinBox : MonoBehaviour, IPointerClickHandler{
	// 出現するコインのオブジェクトプレハブ
	public GameObject coin;
	// コインの画像 
	// 画像についてはフォルダの 2_resources/contents/item/foodCoin にある
	public Sprite[] coinSprite;
	// コインが吸い込まれていく位置
	public Vector2 scorePos;

	// 各コインの値段
	private int[] coins = new int[]{ 500, 100, 50, 10 };

	// タップして吸い込まれていく際に1匹ずつアニメーションを呼び出していると漏れが発生してしまう可能性があり、それを防ぐためのリスト
	private List<int> showPrice = new List<int>();

	// コイン個数 500円, 100円, 50円, 10円の個数
	private int[] coinCount = new int[4];
	private int totalPrice;

	// コインのオブジェクトプール
	[SerializeField]
	private Pool coinPool;
	// タップすると出現するコインアニメーション画像
	[SerializeField]
	private field_coinEffect EffectObj;

	// ランダムな位置
	private Vector3 randomPosCurrent = Vector3.zero;
	// 影響を極力与えずにnew Vector3()を回避するためのヤバいスゲー技だよ
	private Vector3 objectToRectPositionCurrent = Vector3.zero;

	private void Awake(){
		coinPool.setObjectPool(coin, gameObject);
	}

	// 対応するコインタグをタップさせると `getCoinAnime` の処理を呼び出す。
	public void OnPointerClick(PointerEventData eventData){
		if(totalPrice <= 0){
			return;
		}
		// Taps with nothing pending have already returned. Otherwise the whole pending amount is
		// queued and the counter resets, so a second tap before the credit lands queues only the
		// money added since the first.
		showPrice.Add(totalPrice);
		totalPrice = 0;
		foreach(Transform child in transform){
			if(child.gameObject.tag != "coin"){
				continue;
			}
			if (!child.gameObject.activeInHierarchy) {
				continue;
			}
			child.gameObject.GetComponent<field_coin>().moveToPos(scorePos);
		}
		// 吸い込まれる距離に合わせてお金の加算を遅らせる
		Vector3 targetPos = objectToRectPosition(scorePos);
		float distance = Vector2.Distance(transform.position, targetPos);
		// The delay is 0.03 seconds per world unit, so a box 10 units from the target credits
		// after 0.3 seconds.
		StartCoroutine(getCoinAnime(distance * 0.03f));
		soundManager.instance.PlaySe("throw", soundManger_clipState.SE_PRELOAD);
	}

	// コインが吸い込まれるアニメーションのタイミングに合わせてお金を加算する処理。
	private IEnumerator getCoinAnime(float delay){
		yield return new WaitForSeconds(delay);
		if(showPrice.Count == 0){
			yield return null;
		}

		// The oldest queued total is credited first, in tap order.
		showAndAddScoreMoney(showPrice[0]);
		showPrice.RemoveAt(0);
	}

	// お金回収処理
	public void showAndAddScoreMoney(int price){
		// アニメーション
		EffectObj.StartAnime();
		// 金額プラス処理
		gameManager.instance.addAndShowMoney(price, true);
	}

	// コインボックスに設定する
	public void setAndShowCoins(int price, int myPos = 1){
		// コイン計算
		int[] coinCounts = combertPriceToCoin(price);

		// お金処理
		totalPrice += price;
		// The saved money grows here, as soon as the coins appear, before any tap.
		dataManager.instance.saveObj.money += price;

		// コイン表示
		for(int i=0; i<coinCounts.Length; i++){
			if(coinCounts[i] == 0){
				continue;
			}
			for(int j=0; j<coinCounts[i]; j++){
				GameObject tmp = coinPool.GetInstance();
				tmp.transform.position = randomPos(myPos);
				// Sprite indexes follow the coins array, so coinSprite must list the 500, 100, 50
				// and 10 images in that order.
				tmp.GetComponent<SpriteRenderer>().sprite = coinSprite[i];
			}
		}
		soundManager.instance.PlaySe("drop_down_money", soundManger_clipState.SE_PRELOAD);
	}

	// 渡された金額でディクショナリ型の各コインの金額から計算をして、各所すうを求める。
	public int[] combertPriceToCoin(int price){
		// 結果の入れ物が引数によりすでに変更されているかもしれないのでリセットする
		for(int i=0; i<coinCount.Length; i++){
			coinCount[i] = 0;
		}
		int start = 0;
		// This is a greedy split from the largest coin: 680 gives 500, 100 and 50, then three 10s,
		// as counts {1,1,1,3}. The shared coinCount array is returned, so a later call overwrites
		// an earlier result.
		while(price > 0){
			if(price - coins[start] >= 0){
				price -= coins[start];
				coinCount[start]++;
			}else{
				start++;
			}
		}
		return coinCount;
	}

	// コインを特定の場所にランダムで配置する処理
	private Vector3 randomPos(int myPos){
		// Coins scatter in a fixed world strip, with x from 5.74 to 8.6 and y near -4.6.
		randomPosCurrent.x = Random.Range(5.74f, 8.6f);
		randomPosCurrent.y = Random.Range(-4.58f, -4.7f);
		return randomPosCurrent;
	}

	// カメラの座標系から世界の座標系に変換するための処理
	public Vector3 objectToRectPosition(Vector3 viewportPos){
		// One field is reused to avoid allocating. Vector3 is a struct, so the caller gets its own
		// copy.
		objectToRectPositionCurrent = Camera.main.ViewportToWorldPoint(viewportPos);
		objectToRectPositionCurrent.z = 0f;
		return objectToRectPositionCurrent;
	}
}

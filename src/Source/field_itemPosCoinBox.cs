/*
 * Shows an earned amount as a balloon of coins, adds it to the saved money at once, and on a tap
 * flies the coins to the score position and credits the pending total there. showPrice spawns
 * pooled coins and adds to totalPrice; clickGoCoinAnime moves that total into showPriceAry and
 * starts getCoinAnime, which credits the oldest queued amount after a delay based on distance.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class field_itemPosCoinBox : MonoBehaviour,IPointerClickHandler {
	[SerializeField]
	private Sprite balloonSprite;
	[SerializeField]
	private SpriteRenderer render = default(SpriteRenderer);
	[SerializeField]
	private field_coinBox coinBox = default(field_coinBox);
	[SerializeField]
	private Pool pool = default(Pool);
	[SerializeField]
	private GameObject prefab;
	private Vector3 randomPosCurrent = Vector3.zero;
	/// <summary>
	/// Queue of totals waiting to be credited: each tap that collects appends one entry, and each
	/// finished getCoinAnime removes the first.
	/// </summary>
	private List<int> showPriceAry = new List<int>();

	private int totalPrice = 0;

	protected void Awake(){
		pool.setObjectPool (this.prefab, pool.gameObject);
	}

	public void showPrice(int price){
		render.sprite = balloonSprite;
		this.gameObject.SetActive (true);
		// Entry i of priceAry is the number of coins of kind i, matching coinBox.coinSprite[i].
		var priceAry = coinBox.combertPriceToCoin (price);
		totalPrice += price;
		// Saved money grows here, before any tap, so the tap animation only displays the amount.
		dataManager.instance.saveObj.money += price;
		for(var i=0;i<priceAry.Length;i++){
			var num = priceAry [i];
			if (num == 0) {
				continue;
			}
			for (var j = 0; j < num; j++)
			{
				var goCoin = pool.GetInstance();
				// The first coin of each kind sits exactly on the pool position, and the later
				// ones scatter around it.
				goCoin.transform.position = randomPos (j == 0);
				var renderCoin = goCoin.GetComponent<SpriteRenderer> ();
				renderCoin.sprite = coinBox.coinSprite[i];
			}
		}
		soundManager.instance.PlaySe("drop_down_money",soundManger_clipState.SE_PRELOAD);
	}

	public void OnPointerClick(PointerEventData eventData){
		clickGoCoinAnime ();
	}

	public void clickGoCoinAnime(){
		// With nothing pending the tap does nothing, so no zero entry is queued.
		if (totalPrice <= 0) {
			return;
		}

		showPriceAry.Add (totalPrice);
		totalPrice = 0;

		foreach (Transform child in pool.transform)
		{
			// Inactive pooled objects and objects not tagged coin are skipped.
			if (child.gameObject.tag != "coin" || !child.gameObject.activeInHierarchy) {
				continue;
			}
			child.gameObject.GetComponent<field_itemPosCoin>().moveToPos(coinBox.scorePos);
		}
		render.sprite = null;
		var pos = coinBox.objectToRectPosition (coinBox.scorePos);
		var  dis = Vector2.Distance(transform.position,pos);
		// The delay grows with distance, so a distance of 10 waits 0.3 seconds.
		StartCoroutine (getCoinAnime(dis * 0.03f));
		soundManager.instance.PlaySe("throw",soundManger_clipState.SE_PRELOAD);
	}
	private IEnumerator getCoinAnime(float delay){
		yield return new WaitForSeconds (delay);
		if (showPriceAry.Count == 0) {
			yield return null;
		}
		coinBox.showAndAddScoreMoney (showPriceAry [0]);
		showPriceAry.RemoveAt (0);
	}

	private Vector3 randomPos(bool isFirst){
		randomPosCurrent = pool.transform.position;
		randomPosCurrent.z = 0;
		if (!isFirst) {
			randomPosCurrent.x += Random.Range (-0.4f, 0.4f);
			// The offsets lie between -0.4 and 0.4 in x and between -0.1 and 0.3 in y, so the pile
			// spreads mostly upward.
			randomPosCurrent.y += Random.Range (-0.1f, 0.3f);
		}
		return randomPosCurrent;
	}
}

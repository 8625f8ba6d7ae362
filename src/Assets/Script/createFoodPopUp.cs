/*
 * Shows one food entry in a popup and handles its buy button. createContents fills the texts and
 * images from dataManager's food table and the saved situation, and must run before showContents
 * or any tap. The buy handler takes the money, marks the food DISABLE in the save data, and then
 * fires tapBuyBtn so the listener can react to the new situation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class createFoodPopUp : popUpContents {
	[SerializeField]
	private Text nameTxt;

	[SerializeField]
	private Text discTxt;

	[SerializeField]
	private Text priceTxt;

	[SerializeField]
	private Image sprite;

	// 0 --> SALE; 販売中
	// 1 --> BUY; 買う
	// 2 --> SET; 配置(お金を払わなくても押せる時)
	// 3 --> DISABLE; 除外(お金を払わなくても押せる時)
	[SerializeField]
	private Sprite[] mySituationSprite;

	[SerializeField]
	private Image buyBtnSprite;

	public UnityEvent tapBuyBtn;

	/// <summary>
	/// Index into the saved foodSituation. It comes from the table row's sprite field, not from the
	/// row key passed to createContents.
	/// </summary>
	public int foodID{private set; get;}

	protected override void Awake (){
		base.Awake ();
		btn.onClick.AddListener (clickBuyBtn);
	}

	void clickBuyBtn () {
		//無料の時やすでに購入した時は何もおきない
		if (dataManager.instance.foodState.param [foodID].price == 0 || dataManager.instance.saveObj.foodSituation [foodID] != itemSituation.SALE) {
			return;
		}

		if (dataManager.instance.foodState.param [foodID].price <= gameManager.instance.money){
			dataManager.instance.saveObj.foodSituation [foodID] = itemSituation.DISABLE;
			buyBtnSprite.sprite = mySituationSprite [(int)itemSituation.DISABLE];
			btn.interactable = false;
			gameManager.instance.addAndShowMoney (-dataManager.instance.foodState.param [foodID].price,false);

		}else if(dataManager.instance.foodState.param [foodID].price > gameManager.instance.money){
			//お金が足りない警告
			closePopUp ();
		}
		//お金をはらうにしろ買うにしろ用意はすでにあるからプレハブタップ側の動作を発生
		tapBuyBtn.Invoke ();
	}

	public void createContents(int itemKey){

		nameTxt.text = dataManager.instance.foodState.param [itemKey].name;
		discTxt.text = dataManager.instance.foodState.param [itemKey].disc;
		priceTxt.text = dataManager.instance.foodState.param [itemKey].price.ToString ("#,0");
		// For example, an itemKey of 2 whose sprite field is 5 shows row 2's texts but row 5's
		// image, and reads and writes situation slot 5.
		sprite.sprite = dataManager.instance.loadSprite (contentsType.food,dataManager.instance.foodState.param [dataManager.instance.foodState.param [itemKey].sprite].foodImgName);
		foodID = dataManager.instance.foodState.param [itemKey].sprite;
		buyBtnSprite.sprite = mySituationSprite [(int)dataManager.instance.saveObj.foodSituation [foodID]];
		btn.interactable = dataManager.instance.saveObj.foodSituation [foodID] == itemSituation.SALE;
		this.popUp.init (gameObject);
	}

	public void showContents(){
		this.popUp.show ();
	}


}

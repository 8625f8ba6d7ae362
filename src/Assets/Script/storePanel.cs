/*
 * Drives the store menu, which has three catalogues (items, two-slot items and food) plus a row of
 * ad icons. Awake binds each icon slot to a table row, wires icon taps to open the matching popup,
 * and wires the popups' buy taps to the purchase handlers. OnEnable reveals owned entries and
 * their new badges, and newIconEvent, fired through gameManager's shared event, adds or removes
 * those badges. The purchase handlers read the situation left by a popup or in the save data to
 * choose between a money prompt, the bought effects, or placing an item in the field.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class storePanel : menuPanel {

	[SerializeField]
	protected createItemPopUp popUp;

	[SerializeField]
	protected field_itemManager itemManager;

	/// <summary>
	/// Icon slots in table row order; Awake leaves slots past the table's row count unset.
	/// </summary>
	public menuPanelIcons[] itemPrefab;

	//food
	[SerializeField, Space(15)]
	protected createFoodPopUp popUpFood;

	[SerializeField]
	protected field_setFood foodManager;

	public menuPanelIcons[] foodPrefab;

	//item for 2
	[SerializeField, Space(15)]
	protected createItemPopUpFor2 popUp2;

	[SerializeField]
	protected field_itemManagerFor2 itemManager2;

	public menuPanelIcons[] itemPrefab2;

	//ad
	[SerializeField, Space(15)]
	protected GameObject adSepareter;

	[SerializeField]
	protected GameObject adPrefabWrap;

	public menuPanelAdIcon[] adPrefab;

	/// <summary>
	/// Ad data filled in by Start; it stays null if the load gives nothing.
	/// </summary>
	bunneyInfo info;

	public override void Awake (){
		base.Awake ();

		// For slot i, myID is row i's sprite field, and the image and price are read from row
		// myID. For example, row 0 with a sprite field of 3 shows row 3's image and price.
		for ( int i = 0; i < itemPrefab.Length; i++ ) {
			if (i < dataManager.instance.itemState.param.Count) {
				itemPrefab [i].myID = dataManager.instance.itemState.param [i].sprite;
				itemPrefab [i].ItemSprite.sprite = dataManager.instance.loadSprite (contentsType.item, dataManager.instance.itemState.param [itemPrefab [i].myID].spriteImg);
				itemPrefab [i].price.text = dataManager.instance.itemState.param [itemPrefab [i].myID].price.ToString ("#,0");
				itemPrefab [i].tapIcon.AddListener (clickIcon);

			}
		}
		popUp.tapBuyBtn.AddListener( clickBuyBtn );
		//item for 2
		for ( int i = 0; i < itemPrefab2.Length; i++ ) {
			if (i < dataManager.instance.itemStateFor2.param.Count) {
				itemPrefab2 [i].myID = dataManager.instance.itemStateFor2.param [i].sprite;
				// The two-slot image comes from the icon subfolder and from row i's spriteImgIcon,
				// while the price uses row myID.
				itemPrefab2 [i].ItemSprite.sprite = dataManager.instance.loadSprite (contentsType.item2, "icon/" + dataManager.instance.itemStateFor2.param [i].spriteImgIcon);
				itemPrefab2 [i].price.text = dataManager.instance.itemStateFor2.param [itemPrefab2 [i].myID].price.ToString ("#,0");
				itemPrefab2 [i].tapIcon.AddListener (clickIconFor2);

			}
		}
		popUp2.tapBuyBtn.AddListener( clickBuyBtn2 );

		//food
		for ( int i = 0; i < foodPrefab.Length; i++ ) {
			if (i < dataManager.instance.foodState.param.Count) {
				foodPrefab [i].myID = dataManager.instance.foodState.param [i].sprite;
				foodPrefab [i].ItemSprite.sprite = dataManager.instance.loadSprite (contentsType.food, dataManager.instance.foodState.param [foodPrefab [i].myID].foodImgName);
				foodPrefab [i].price.text = dataManager.instance.foodState.param [foodPrefab [i].myID].price.ToString ("#,0");
				foodPrefab [i].tapIcon.AddListener (clickIconFood);

			}
		}
		popUpFood.tapBuyBtn.AddListener( clickBuyBtnFood );

		// This panel listens to the same newEvent that its own icon taps fire, so the badge
		// removal below runs through newIconEvent.
		gameManager.instance.newEvent.AddListener (newIconEvent);
	}

	void OnEnable (){
		// Only keys present in hasItem are shown, and each key is used directly as the slot index.
		foreach (var id in dataManager.instance.saveObj.hasItem.Keys) {
			// Slots that are already active are skipped, so enabling the panel again does not add
			// a second new badge.
			if (itemPrefab [id].item.activeInHierarchy) {
				continue;
			}
			itemPrefab [id].item.SetActive (true);
			itemPrefab [id].btn.interactable = true;
			// Any situation other than SALE counts as bought: the completed mark shows and the
			// price hides.
			bool isBought = !(dataManager.instance.saveObj.itemSituation [id] == itemSituation.SALE);
			itemPrefab [id].completeObj.SetActive (isBought);
			itemPrefab [id].price.gameObject.SetActive (!isBought);

			// A true value means the entry has not been opened yet, so it gets a new badge.
			if (dataManager.instance.saveObj.hasItem [id]) {
				GameObject newIcon = Instantiate (fieldSean.instance.newIconPanel, fieldSean.instance.newIconPanel.transform.position, Quaternion.identity) as GameObject;
				newIcon.transform.SetParent (itemPrefab [id].gameObject.transform, false);
			}

		}

		foreach (var id in dataManager.instance.saveObj.hasItemFor2.Keys) {
			if (itemPrefab2 [id].item.activeInHierarchy) {
				continue;
			}
			itemPrefab2 [id].item.SetActive (true);
			itemPrefab2 [id].btn.interactable = true;
			bool isBought = !(dataManager.instance.saveObj.itemSituationFor2 [id] == itemSituation.SALE);
			itemPrefab2 [id].completeObj.SetActive (isBought);
			itemPrefab2 [id].price.gameObject.SetActive (!isBought);

			if (dataManager.instance.saveObj.hasItemFor2 [id]) {
				GameObject newIcon = Instantiate (fieldSean.instance.newIconPanel, fieldSean.instance.newIconPanel.transform.position, Quaternion.identity) as GameObject;
				newIcon.transform.SetParent (itemPrefab2 [id].gameObject.transform, false);
			}

		}

		foreach (var id in dataManager.instance.saveObj.hasFood.Keys) {
			if (foodPrefab [id].item.activeInHierarchy) {
				continue;
			}
			foodPrefab [id].item.SetActive (true);
			foodPrefab [id].btn.interactable = true;
			bool isBought = !(dataManager.instance.saveObj.foodSituation [id] == itemSituation.SALE);
			foodPrefab [id].completeObj.SetActive (isBought);
			foodPrefab [id].price.gameObject.SetActive (!isBought);

			if (dataManager.instance.saveObj.hasFood [id]) {
				GameObject newIcon = Instantiate (fieldSean.instance.newIconPanel, fieldSean.instance.newIconPanel.transform.position, Quaternion.identity) as GameObject;
				newIcon.transform.SetParent (foodPrefab [id].gameObject.transform, false);
			}

		}
		System.GC.Collect ();
		dataManager.instance.unloadSprite ();
	}

	/********
	**広告機能
	********/

	private IEnumerator Start(){

		// Waits for the ad bundle; the callback stores the result in info.
		yield return StartCoroutine (assetLoader.instance.load<bunneyInfo> ("bunney","bunneyInfo", (a) => { info = a; } ));
		// If nothing loaded or either list is empty, the separator and the ad row stay hidden.
		if (info == null || info.sprites.Length == 0 || info.urls_Android.Length == 0){
			yield break;
		}

		// The break comes after index sprites.Length - 1, so min(adPrefab.Length, sprites.Length)
		// ads are filled. For example, 3 prefabs and 2 sprites fill indexes 0 and 1 only.
		for (int i = 0; i < adPrefab.Length; i++){
			adPrefab [i].setUrl(info.urls_Android[i]);
			adPrefab [i].setSprite(info.sprites[i]);
			adPrefab [i].gameObject.SetActive (true);
			if (i >= info.sprites.Length - 1){
				break;
			}
		}
		//作成が終わったら表示
		adSepareter.SetActive (true);
		adPrefabWrap.SetActive (true);
	}

	/// <summary>
	/// Handler for gameManager.newEvent. When isShow is true, it adds a badge and makes the icon
	/// visible, priced and pressable. When it is false, it clears the saved new flag and destroys
	/// children tagged "new". Only the branch for the given type runs, and id indexes the slots
	/// directly.
	/// </summary>
	void newIconEvent (contentsType type,int id,bool isShow) {
		if (type == contentsType.item) {

			if (isShow) {
				// With worldPositionStays false, the Instantiate position becomes the local
				// offset, so this badge sits at the icon's origin. The badges made in OnEnable use
				// the prefab's own position instead.
				GameObject newIcon = Instantiate (fieldSean.instance.newIconPanel, Vector3.zero, Quaternion.identity) as GameObject;
				newIcon.transform.SetParent (itemPrefab [id].gameObject.transform, false);
				itemPrefab [id].item.SetActive(true);
				itemPrefab [id].price.gameObject.SetActive (true);
				itemPrefab [id].btn.interactable = true;
			} else {
				dataManager.instance.saveObj.hasItem [id] = false;
				foreach (Transform child in itemPrefab [id].gameObject.transform) {
					if (child.tag == "new") {
						Destroy (child.gameObject);
					}
				}
			}

		} else if (type == contentsType.item2) {

			if (isShow) {
				GameObject newIcon = Instantiate (fieldSean.instance.newIconPanel, Vector3.zero, Quaternion.identity) as GameObject;
				newIcon.transform.SetParent (itemPrefab2 [id].gameObject.transform, false);
				itemPrefab2 [id].item.SetActive(true);
				itemPrefab2 [id].price.gameObject.SetActive (true);
				itemPrefab2 [id].btn.interactable = true;
			} else {
				dataManager.instance.saveObj.hasItemFor2 [id] = false;
				foreach (Transform child in itemPrefab2 [id].gameObject.transform) {
					if (child.tag == "new") {
						Destroy (child.gameObject);
					}
				}
			}

		} else if (type == contentsType.food) {

			if (isShow) {
				GameObject newIcon = Instantiate (fieldSean.instance.newIconPanel, Vector3.zero, Quaternion.identity) as GameObject;
				newIcon.transform.SetParent (foodPrefab [id].gameObject.transform, false);
				foodPrefab [id].item.SetActive(true);
				foodPrefab [id].price.gameObject.SetActive (true);
				foodPrefab [id].btn.interactable = true;
			} else {
				dataManager.instance.saveObj.hasFood [id] = false;
				foreach (Transform child in foodPrefab [id].gameObject.transform) {
					if (child.tag == "new") {
						Destroy (child.gameObject);
					}
				}
			}

		}

	}

	//プレハブのタップ動作
	void clickIcon(menuPanelIcons icon){
		// The popup is filled before it is shown. Then the new state is cleared through the shared
		// event, which removes the badge and saves the flag as false.
		popUp.createContents (icon.myID);
		popUp.showContents ();
		//new情報の削除
		if (dataManager.instance.saveObj.hasItem [icon.myID]) {
			gameManager.instance.newEvent.Invoke (contentsType.item, icon.myID, false);
		}
	}
	void clickIconFor2(menuPanelIcons icon){
		popUp2.createContents (icon.myID);
		popUp2.showContents ();
		//new情報の削除
		if (dataManager.instance.saveObj.hasItemFor2 [icon.myID]) {
			gameManager.instance.newEvent.Invoke (contentsType.item2, icon.myID, false);
		}
	}
	void clickIconFood(menuPanelIcons icon){
		popUpFood.createContents (icon.myID);
		popUpFood.showContents ();
		//new情報の削除
		if (dataManager.instance.saveObj.hasFood [icon.myID]) {
			gameManager.instance.newEvent.Invoke (contentsType.food, icon.myID, false);
		}
	}

	//ポップアップのタップ時の動作
	void clickBuyBtn (){

		// Acts on the situation the item popup holds after the tap. SET and DISABLE hand the item
		// to the field manager and close the store.
		switch (popUp.mySituation) {
		case itemSituation.SALE://お金が足りない時

			//お金が足りない時の動作
			animateMenuPanels.showMoneyRecommend();

			break;
		case itemSituation.BUY://買った時

			soundManager.instance.PlaySe ("buy_item",soundManger_clipState.SE);
			itemPrefab [popUp.itemID].completeObj.SetActive (true);
			itemPrefab [popUp.itemID].price.gameObject.SetActive (false);
			commentManager.instance.showEvent (commentEvent.buyItem, contentsType.item, popUp.itemID);
			gameManager.instance.tutorial (tutorialType.buyItem, popUp.itemID);
			dataManager.instance.checkLevelUp (levelDataGoal.item, 1, true);
			break;
		case itemSituation.SET://お金を払わなくても押せるとき

			itemManager.showCanDoSetItemPos(popUp.itemID);
			close ();
			break;
		case itemSituation.DISABLE://お金を払わなくても押せるとき

			itemManager.disableItemPos( popUp.itemID);
			close ();
			break;

		}
	}

	void clickBuyBtn2 (){
		// Non-table items skip the popup's situation and check the saved one instead. SALE leads
		// to the money prompt; anything else counts as bought and places the item at once with
		// setAction.
		if ( dataManager.instance.itemStateFor2.param [popUp2.itemID].type != (int)interiorType.TABLE) {

			if (dataManager.instance.saveObj.itemSituationFor2 [popUp2.itemID] == itemSituation.SALE) {
				animateMenuPanels.showMoneyRecommend ();
				return;
			}

			soundManager.instance.PlaySe ("buy_item", soundManger_clipState.SE);
			itemPrefab2 [popUp2.itemID].completeObj.SetActive (true);
			itemPrefab2 [popUp2.itemID].price.gameObject.SetActive (false);
			itemManager2.setAction (popUp2.itemID);
			commentManager.instance.showEvent (commentEvent.buyItem, contentsType.item2, popUp2.itemID);
			dataManager.instance.checkLevelUp (levelDataGoal.item, 1, true);

		} else {

			switch (popUp2.mySituation) {
			case itemSituation.SALE://お金が足りない時

				//お金が足りない時の動作
				animateMenuPanels.showMoneyRecommend();

				break;
			case itemSituation.BUY://買った時

				soundManager.instance.PlaySe ("buy_item",soundManger_clipState.SE);
				itemPrefab2 [popUp2.itemID].completeObj.SetActive (true);
				itemPrefab2 [popUp2.itemID].price.gameObject.SetActive (false);
				itemManager2.setAction (popUp2.itemID);
				commentManager.instance.showEvent (commentEvent.buyItem,contentsType.item2, popUp2.itemID);
				dataManager.instance.checkLevelUp (levelDataGoal.item, 1, true);
				break;
			// Any other table situation places the item without the buy sound or level check,
			// plays set_item and closes the store.
			default:
				itemManager2.setAction(popUp2.itemID);
				soundManager.instance.PlaySe("set_item",soundManger_clipState.SE);
				close ();
				break;

			}

		}

	}
	void clickBuyBtnFood (){

		// Reads the save data that createFoodPopUp has just updated. SALE means its money check
		// failed; otherwise the food was bought and foodManager places it.
		if (dataManager.instance.saveObj.foodSituation [popUpFood.foodID] == itemSituation.SALE) {
			animateMenuPanels.showMoneyRecommend ();
			return;
		}

		soundManager.instance.PlaySe ("buy_item", soundManger_clipState.SE);
		foodPrefab [popUpFood.foodID].completeObj.SetActive (true);
		foodPrefab [popUpFood.foodID].price.gameObject.SetActive (false);
		foodManager.setFood (popUpFood.foodID);
		commentManager.instance.showEvent (commentEvent.buyItem, contentsType.food, popUpFood.foodID);
		dataManager.instance.checkLevelUp (levelDataGoal.item, 1, true);
		close ();
	}
}

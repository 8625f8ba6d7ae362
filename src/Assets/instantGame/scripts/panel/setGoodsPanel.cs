/*
 * Menu panel that shows owned items as icons and marks the item currently set. Awake reveals an
 * icon for each saved item not in the NOT_BUY state, OnEnable refreshes the markers, and tapping
 * an icon opens the popup for that item. When the popup's buy button fires, clickBuyBtn reads the
 * popup's resulting state to reveal a newly bought icon or to move the set marker and close the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class setGoodsPanel : menuPanel {
	[SerializeField] protected createItemPopUp popUp;
    [SerializeField] protected createItemPopUpFor2 popUp2;
	[SerializeField] public menuPanelIconsSetItem[] itemPrefab;
	public override void Awake ()
	{
		base.Awake ();
		// Save keys index itemPrefab directly, so every key must fall within the array.
		foreach (int key in dataManager.instance.saveObj.itemSituation.Keys) {
			if (dataManager.instance.saveObj.itemSituation [key] == itemSituation.NOT_BUY){
				continue;
			}

			itemPrefab [key].gameObject.SetActive (true);
			// myID takes the item's sprite value and is then used as the index into param for
			// spriteImg and passed to the popup; when an item's sprite equals its own key, both
			// lookups hit the same entry.
			itemPrefab [key].myID = dataManager.instance.itemState.param [key].sprite;

			itemPrefab [key].ItemSprite.sprite = dataManager.instance.loadSprite(contentsType.item, dataManager.instance.itemState.param [itemPrefab [key].myID].spriteImg);
			itemPrefab [key].setNowItem.SetActive (dataManager.instance.saveObj.itemSituation[key] == itemSituation.SET);
			itemPrefab [key].tapIcon.AddListener (clickIcon);
		}
		popUp.tapBuyBtn.AddListener (clickBuyBtn);
	}

	void OnEnable ()
	{
		foreach (int key in dataManager.instance.saveObj.itemSituation.Keys) {
			// Only DISABLE and SET change the marker, and other states keep whatever Awake or
			// clickBuyBtn left.
			switch (dataManager.instance.saveObj.itemSituation [key]) {
			case itemSituation.DISABLE:
				itemPrefab [key].setNowItem.SetActive (false);
				break;
			case itemSituation.SET:
				itemPrefab [key].setNowItem.SetActive (true);
				break;
			}
		}
	}
    
    private void clickIcon(menuPanelIconsSetItem icon) {
        popUp.createContents (icon.myID);
        popUp.showContents();
    }

    private void clickBuyBtn() {
        // BUY reveals the icon without touching its marker, while SET and DISABLE only change the
        // marker for popUp.itemID and then close the panel.
        switch (popUp.mySituation) {
        case itemSituation.BUY:
            // Repeats Awake's setup for one item, so an item bought while the panel is open
            // appears without reopening it.
            itemPrefab [popUp.itemID].gameObject.SetActive (true);
			itemPrefab [popUp.itemID].myID = dataManager.instance.itemState.param [popUp.itemID].sprite;
			itemPrefab [popUp.itemID].ItemSprite.sprite = dataManager.instance.loadSprite(contentsType.item, dataManager.instance.itemState.param [itemPrefab [popUp.itemID].myID].spriteImg);
            itemPrefab [popUp.itemID].tapIcon.AddListener (clickIcon);
            break;
        case itemSituation.SET:
            itemPrefab [popUp.itemID].setNowItem.SetActive (true);
            close ();
            break;
        case itemSituation.DISABLE:
            itemPrefab [popUp.itemID].setNowItem.SetActive (false);
            close ();
            break;
        }
    }
}

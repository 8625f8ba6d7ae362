/*
 * Drives the main menu buttons: each panel button opens its panel through animateMenuPanels, and
 * the menu button flips an animator bool that opens or folds the menu. It also adds and removes
 * NEW badges, which are copies of the newIcon prefab placed under a button. Badges are rebuilt
 * from save data on Awake and changed at runtime through gameManager's newEvent. While the menu is
 * folded, a badge on the menu button stands for badges on the store, chara and story buttons, and
 * opening the menu removes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class mainBtns : MonoBehaviour {

	[SerializeField] private Animator anim;

	/// <summary>
	/// Serialized, so the value set in the inspector is the starting menu state that Start sends to
	/// the animator.
	/// </summary>
	[SerializeField] private bool isOpenMenu = false;
	[SerializeField] private Button menuBtn;

	[SerializeField] private animateMenuPanels animateMenuPanels;
	[SerializeField] private GameObject newIcon;

	//button
	[SerializeField] private GameObject levelUpBtn;
	[SerializeField] private Button levelPanelBtn;
	[SerializeField] private Button storeBtn;
	[SerializeField] private Button charaPanelBtn;
	[SerializeField] private Button storyPanelBtn;
	[SerializeField] private Button flyerPanelBtn;
	[SerializeField] private Button buyCoinBtn;
	[SerializeField] private Button infoPanelBtn;

	//animator Hash
	private readonly int anim_on_menu = Animator.StringToHash ("on_menu");


	//==========================================
	// event
	//==========================================
	private void Awake ()
	{
		storeBtn.onClick.AddListener (() => {
			playBtnSounds();
			animateMenuPanels.show (panelName.store);
		});

		charaPanelBtn.onClick.AddListener (() => {
			playBtnSounds();
			animateMenuPanels.show (panelName.chara);
		});

		storyPanelBtn.onClick.AddListener (() => {
			playBtnSounds();
			animateMenuPanels.show (panelName.story);
		});

		flyerPanelBtn.onClick.AddListener (() => {
			playBtnSounds();
			animateMenuPanels.show (panelName.flyer);
		});
            
		levelPanelBtn.onClick.AddListener (() => {
			playBtnSounds();
			animateMenuPanels.show (panelName.level);
		});
			
		infoPanelBtn.onClick.AddListener (() => {
			playBtnSounds();
			animateMenuPanels.show (panelName.info);
		});
			
		buyCoinBtn.onClick.AddListener (() => {
			playBtnSounds();
			animateMenuPanels.show (panelName.buyCoin);
		});  
            
		menuBtn.onClick.AddListener (onClickMenu);

		// Runtime badge changes arrive through this listener, while badges already recorded in
		// save data are rebuilt by the next call.
		gameManager.instance.newEvent.AddListener (showNewIcon);

		showSaveLoadNewIcon ();
	}

	private void playBtnSounds() {
	}

	private IEnumerator Start ()
	{
		// Applies the starting menu state to the animator; nothing runs after the one-frame yield.
		anim.SetBool (anim_on_menu, isOpenMenu);
		yield return null;
	}

	//↓がボタンを押した時に呼ばれる

	//メニューボタンを押した時
	public void onClickMenu ()
	{
		isOpenMenu = !isOpenMenu;
		anim.SetBool (anim_on_menu, isOpenMenu);
		if (isOpenMenu == false) {
			// When the menu folds, a menu-button badge is added if any of the three buttons has
			// any child at all, not only a badge. Because SetParent keeps local values, the
			// badge's local position becomes the prefab's position.
			if (storeBtn.transform.childCount > 0 || charaPanelBtn.transform.childCount > 0 || storyPanelBtn.transform.childCount > 0) {
				GameObject newIconObj = (GameObject)Instantiate (newIcon, newIcon.transform.position, Quaternion.identity);
				newIconObj.transform.SetParent (menuBtn.transform, false);
			}                
		} else if (isOpenMenu == true) {
			// When the menu opens, every child tagged "new" is destroyed, so badges added more
			// than once are all cleared.
			foreach (Transform child in menuBtn.gameObject.transform) {
				if (child.tag == "new") {
					Destroy (child.gameObject);
				}
			}
		}
	}

	//NEWアイコンを表示させる
	private void showNewIcon (contentsType type, int id, bool isSohow)
	{
		Transform btn = null;
		switch (type) {
		// item, item2 and food all share the store button.
		case contentsType.item:
		case contentsType.item2:
		case contentsType.food:
			btn = storeBtn.gameObject.transform;
			break;
		case contentsType.chara:
			btn = charaPanelBtn.gameObject.transform;
			break;
		case contentsType.story:
			btn = storyPanelBtn.gameObject.transform;
			break;
		}

		// Showing also notifies commentManager, and only while the menu is folded does it badge
		// the menu button too.
		if (isSohow) {
			commentManager.instance.newEvent (type, id);
			showNewIconContetns (btn);
			if (isOpenMenu == false) {
				showNewIconContetns (menuBtn.transform);
			}
            
		} else {
			// Hiding removes only the first "new" child, one badge per call, matching the one
			// badge added per show.
			foreach (Transform child in btn) {
				if (child.tag == "new") {
					Destroy (child.gameObject);
					break;
				}
			}
		}
	}
        
	//ロード時に, NEW表示させる
	private void showSaveLoadNewIcon ()
	{
		// Adds one badge per true flag, so two true entries in hasItem put two badges on the store
		// button; hasItem and hasFood both feed the store button.
		foreach (bool flag in dataManager.instance.saveObj.hasItem.Values) {
			if (flag) {
				showNewIconContetns (storeBtn.gameObject.transform);
			}
		}
            
		foreach (bool flag in dataManager.instance.saveObj.hasFood.Values) {
			if (flag) {
				showNewIconContetns (storeBtn.gameObject.transform);
			}
		}
            
		foreach (bool flag in dataManager.instance.saveObj.hasChara.Values) {
			if (flag) {
				showNewIconContetns (charaPanelBtn.gameObject.transform);
			}
		}
            
		foreach (bool flag in dataManager.instance.saveObj.hasStory.Values) {
			if (flag) {
				showNewIconContetns (storyPanelBtn.gameObject.transform);
			}
		}
	}

	private void showNewIconContetns (Transform target)
	{
		// Unlike onClickMenu, this creates the badge at the origin, so after SetParent with false
		// its local position is zero.
		GameObject newIconObj = (GameObject)Instantiate (newIcon, Vector3.zero, Quaternion.identity);
		newIconObj.transform.SetParent (target, false);
	}
}

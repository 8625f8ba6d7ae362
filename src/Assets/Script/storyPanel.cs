/*
 * Shows the story gallery, where each icon opens a story board behind a black fade. The first
 * viewing of a story clears its new badge and adds one level step when the panel closes. Awake
 * numbers the icons by position, OnEnable reveals collected stories with their images and badges,
 * and newIconEvent, reached through gameManager's shared event, adds or removes badges. showStory
 * lets other code open a story, bringing up the panel first if it is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class storyPanel : menuPanel {

	[SerializeField]
	protected storyBord storyBord;

	public storyPanelIcons[] storyPrefab;

	public Text getStoryCount;
	public Text totalStoryCount;
	[SerializeField]
	private Image blackView;

	private bool isNewStory;//1つも見てなかったら加算しないように

	public override void Awake (){
		base.Awake ();

		totalStoryCount.text = storyPrefab.Length.ToString();

		for ( int i = 0; i < storyPrefab.Length; i++ ) {
			storyPrefab [i].myID = i;
			storyPrefab [i].tapIcon.AddListener (clickIcon);
		}

		gameManager.instance.newEvent.AddListener (newIconEvent);
	}

	void OnEnable () {
		// Counts every key in hasStory, whether viewed or not.
		getStoryCount.text = dataManager.instance.saveObj.hasStory.Count.ToString ();
		foreach (var id in dataManager.instance.saveObj.hasStory.Keys) {
			if (storyPrefab [id].item.activeInHierarchy) {
				continue;
			}
			//画像は常時表示
			storyPrefab [id].ItemSprite.sprite = dataManager.instance.loadSprite (contentsType.story,"icon/" + (id+1).ToString ());

			storyPrefab [id].btn.interactable = true;

			// True means the story has not been viewed yet, so it gets a new badge.
			if (dataManager.instance.saveObj.hasStory [id]) {
				GameObject newIcon = Instantiate (fieldSean.instance.newIconPanel, fieldSean.instance.newIconPanel.transform.position, Quaternion.identity) as GameObject;
				newIcon.transform.SetParent (storyPrefab [id].gameObject.transform, false);
			}
		}
		System.GC.Collect ();
		dataManager.instance.unloadSprite ();
	}


	void newIconEvent (contentsType type,int id,bool isShow) {
		if (type == contentsType.story) {

			if (isShow) {
				GameObject newIcon = Instantiate (fieldSean.instance.newIconPanel, Vector3.zero, Quaternion.identity) as GameObject;
				newIcon.transform.SetParent (storyPrefab [id].gameObject.transform, false);
				storyPrefab [id].ItemSprite.sprite = dataManager.instance.loadSprite (contentsType.story,"icon/" + (id+1).ToString ());
				storyPrefab [id].btn.interactable = true;
			} else {
				dataManager.instance.saveObj.hasStory [id] = false;
				foreach (Transform child in storyPrefab [id].gameObject.transform) {
					if (child.tag == "new") {
						Destroy (child.gameObject);
					}
				}
			}

		}

	}

	void clickIcon(menuPanelIcons icon){
		admobManager.instance.bannerSetActive (false);
		StartCoroutine (_showStory (icon.myID));
	}

	public void showStory(int storyID){
		if (!gameObject.activeInHierarchy) {
			animateMenuPanels.show (panelName.story);
		}
		StartCoroutine (_showStory (storyID));
	}

	IEnumerator _showStory(int storyID){

		// Reset on every call, so only the story shown last decides whether close adds a level
		// step.
		isNewStory = false;
		blackView.gameObject.SetActive (true);
		float addAlpha = 3f;
		// The board is swapped only once the screen is fully black.
		yield return StartCoroutine (fadeIn (blackView, 0.02f, addAlpha));
		storyBord.setStoryAndShow (storyID);

		//見た事ないストーリーだったら保存
		if (dataManager.instance.saveObj.hasStory [storyID]) {
			isNewStory = true;
			gameManager.instance.newEvent.Invoke (contentsType.story, storyID, false);
		}
		yield return new WaitForSeconds (0.1f);
		yield return StartCoroutine (fadeOut (blackView, 0.02f, addAlpha));
		blackView.gameObject.SetActive (false);

	}
	public override void close (){
		base.close ();
		// Adds the step once, then clears the flag so a later close does not repeat it.
		if (isNewStory) {
			dataManager.instance.checkLevelUp (levelDataGoal.story,1, true);
			isNewStory = false;
		}
	}

	IEnumerator fadeIn(Image _sprites, float _animeTime,float _addAlpha)
	{
		//0から1の値をアルファチャンネルにいれていく
		Color color = _sprites.color;
		color.a = 0.0f;//アルファチャンネルを０に
		_sprites.color = color;

		WaitForSeconds waitFadeIn = new WaitForSeconds (_animeTime);

		// Each pass adds _addAlpha times the last frame's deltaTime, then waits _animeTime. With 3
		// and a 0.02 s frame, each pass adds 0.06, so it takes about 17 passes. The last step can
		// overshoot, so alpha is set to 1 after the loop.
		while (color.a < 1) {
			color.a += _addAlpha*Time.deltaTime;
			_sprites.color = color;
			yield return waitFadeIn;
		}
		color.a = 1f;
		_sprites.color = color;
	}
	IEnumerator fadeOut(Image _sprites, float _animeTime, float _addAlpha)
	{
		//1から0の値をアルファチャンネルにいれていく
		Color color = _sprites.color;
		color.a = 1f;//アルファチャンネルを１に
		_sprites.color = color;

		WaitForSeconds waitFadeOut = new WaitForSeconds (_animeTime);

		// Loops while alpha is at or above 0, so it ends just below zero; the line after the loop
		// then sets it to exactly 0.
		while (color.a >= 0) {
			color.a -= _addAlpha*Time.deltaTime;
			_sprites.color = color;
			yield return waitFadeOut;
		}
		color.a = 0f;
		_sprites.color = color;
	}
}

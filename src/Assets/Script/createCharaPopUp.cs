using UnityEngine;
using UnityEngine.UI;
using social;

public class createCharaPopUp : popUpContents {
	[SerializeField]
	private Text nameTxt;

	[SerializeField]
	private Text discTxt;

	[SerializeField]
	private Image sprite;

	//シェア
	[SerializeField]
	private Button shareBtn;

	[SerializeField]
	private Text shareBtnTxt;

	/// <summary>
	/// Stays -1 until createContents runs, so clickShareBtn does nothing before then.
	/// </summary>
	private int charaKey = -1;

	protected override void Awake (){
		base.Awake ();
		// The price label is set only here, once per Awake.
		shareBtnTxt.text = ("シェアすると" + gameManager.instance.CharaSharePrice + "コイン");
		shareBtn.onClick.AddListener (clickShareBtn);
	}

	public void createContents(int charaKey){

		this.charaKey = charaKey;

		nameTxt.text = dataManager.instance.charaState.param [charaKey].name;
		discTxt.text = dataManager.instance.charaState.param [charaKey].disc;
		// The sprite is found by following the character's sprite index into charaSprite and using
		// that entry's idle image name.
		sprite.sprite = dataManager.instance.loadSprite (contentsType.chara,dataManager.instance.charaSprite.chara[dataManager.instance.charaState.param [charaKey].sprite].idleImgName);

		this.popUp.init (gameObject);

		// The button shows only when endShareChara holds this key with false; a missing key or a
		// true value hides it.
		if (dataManager.instance.saveObj.endShareChara.ContainsKey(charaKey)) {
			shareBtn.gameObject.SetActive (!dataManager.instance.saveObj.endShareChara [charaKey]);
		} else {
			shareBtn.gameObject.SetActive (false);
		}
	}

	public void showContents(){
		this.popUp.show ();
	}

	public void clickShareBtn(){
		if (charaKey == -1) {
			return;
		}
		// Both share files are named from charaKey, e.g. key 3 gives share_3.png and
		// chara/share_3.gif.
		gameManager.instance.shareManger.setDifferentContents (shareChooseBox.shareType.FACEBOOK, null, Application.streamingAssetsPath + "/chara/share_" + charaKey + ".png");
		gameManager.instance.shareManger.share ("新種のおすもうさん発見", "chara/share_"+ charaKey +".gif",
			(result => {
				if (result.IsSucceeded){
					callBack ();
				}
			})
		);
	}
	void callBack(){
		// Pays the reward, then records the key as shared so a later createContents keeps the
		// button hidden.
		gameManager.instance.addAndShowMoney (gameManager.instance.CharaSharePrice,false);
		dataManager.instance.saveObj.endShareChara [charaKey] = true;
		shareBtn.gameObject.SetActive (false);
		commentManager.instance.showEvent (commentEvent.thanksShare, contentsType.empty, 0);
		soundManager.instance.PlaySe ("get_present",soundManger_clipState.SE);
	}

}

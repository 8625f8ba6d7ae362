/*
 * Singleton yes/no dialog. setText or setText_autoCentering fills the message and labels, hides
 * the no button when no label is given and resets both buttons to closing only. setEvent then
 * replaces the listeners with the callbacks, which run before the close listeners it re-adds.
 * setActive shows or hides the wrap panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class yesNobox : MonoBehaviour {

	[SerializeField] public GameObject wrap;
	[SerializeField] public Text mainTxt;
  [SerializeField] public Text YbtnTxt;
  [SerializeField] public Text NbtnTxt;
  [SerializeField] public Button Ybtn;
	[SerializeField] public Button NBtn;

	/* シングルトン処理 */
	public static yesNobox instance {
		get;
		private set;
	}

	void Awake() {
		if (instance == null) {
			instance = this;

		} else if (instance != this) {
			Destroy(this.gameObject);
		}

    // 行列に非アクティブ化しておく
    wrap.SetActive(false);
    NBtn.gameObject.SetActive(false);
	}



  // 文言設定
  public void setText(string mainTxt, string yesTxt = null, string noTxt = null) {
    Ybtn.onClick.RemoveAllListeners();
    NBtn.onClick.RemoveAllListeners();
    setUpCloseEvent();
    // An empty message stops here, with listeners already reset to closing only and the previous
    // labels kept.
    if (mainTxt == string.Empty) {
      Debug.LogError("mainTxtが空だよ");
      return;
    }

    this.mainTxt.text = mainTxt;
    this.mainTxt.alignment = TextAnchor.MiddleCenter;
    YbtnTxt.text = yesTxt;
    NbtnTxt.text = noTxt;

    // もしnoのふぁ厳が確かじゃないならnoを消しておく
    NBtn.gameObject.SetActive((noTxt != null) ? true : false);
  }



  // 文言設定をオートセンタリングを取り入れつつやる
  public void setText_autoCentering(string mainTxt, string yesTxt = null, string noTxt = null) {
    setText(mainTxt, yesTxt, noTxt);

    // Messages of 16 characters or fewer stay centered; a 20-character message is left-aligned.
    if (mainTxt.Length <= 16) {
      this.mainTxt.alignment = TextAnchor.MiddleCenter;
    } else {
      // 左寄せ
      this.mainTxt.alignment = TextAnchor.MiddleLeft;
    }
  }



  public void setEvent(UnityAction yesBtnCallBack = null, UnityAction noBtnCallBack = null) {
    // 一旦押された時の処理を削除しておく
    Ybtn.onClick.RemoveAllListeners();
    NBtn.onClick.RemoveAllListeners();

    // もしyesボタンの処理ふぁ存在しているのなら
    Ybtn.onClick.AddListener(() => {
      if( yesBtnCallBack != null) yesBtnCallBack();
    });

    // もしnobtnの文字が存在しているのなら
    if (!string.IsNullOrEmpty(NbtnTxt.text)) {
      // noボタンの処理が存在しているのなら
      NBtn.onClick.AddListener(()=> {
        if (noBtnCallBack != null) noBtnCallBack();
      });
    }

    setUpCloseEvent();

  }



  public void setActive(bool isShow) {
		wrap.SetActive(isShow);
  }




  // 行列を閉じるイベント
  private void setUpCloseEvent() {
    Ybtn.onClick.AddListener(() => { wrap.SetActive(false); });
    NBtn.onClick.AddListener(() => { wrap.SetActive(false); });
  }
}

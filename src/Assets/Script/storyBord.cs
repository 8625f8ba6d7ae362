/*
 * Runs the story screen: setStoryAndShow picks the BGM, shows the back button only for stories
 * whose hasStory entry is false, pauses game time and passes the id to storyBord_view. close
 * undoes this by unloading sprites, resuming time, hiding the share button, forcing a garbage
 * collection, stopping the BGM, re-enabling the banner and raising the finishFirstStory tutorial.
 * The share button also serves as a review prompt, chosen from the saved endSocialShare and
 * endReview flags.
 */
using UnityEngine;
using UnityEngine.UI;


public class storyBord : MonoBehaviour {

  [SerializeField] private GameObject backBtnObj;
  [SerializeField] private Button shareBtn;
  [SerializeField] private Text shareBtnTxt;
  [SerializeField] private Animator shareAnim;
  [SerializeField] private Button backBtn;
  [SerializeField] private storyBord_view storyView;

  readonly static string[] shareTxts = { "シェア\nお願いします", "評価\nお願いします" };
  private static readonly int anim_showShareBtn = Animator.StringToHash("showShareBtn");


  void Awake() {
    backBtn.onClick.AddListener(close);
    shareBtn.onClick.AddListener(clickShareBtn);
  }



  private void OnEnable() {
    // When both flags are already set the label is left unchanged, because shareBtnSetActive keeps
    // the button hidden in that case.
    if (!dataManager.instance.saveObj.endSocialShare) {
      shareBtnTxt.text = shareTxts[0];
    } else if (!dataManager.instance.saveObj.endReview) {
      shareBtnTxt.text = shareTxts[1];
    }
  }

  public void setStoryAndShow(int id) {
    // 特別なストーリーでは専用のBGMを流す
    soundManager.instance.PlayBgm2((id != soundManager.instance.special_bgm_story) ? "story_sound" : "taiketsu", soundManger_clipState.BGM);
    backBtnObj.SetActive(!dataManager.instance.saveObj.hasStory[id]);
    gameObject.SetActive(true);
    gameManager.instance.stopTime(true);

    // 最終的に表示領域に出てくるだけ
    storyView.setStoryAndShow(id);

  }

  // 見法紀要がないやつを呼ばれた時用に
  public void backBtnShow() {
    backBtnObj.SetActive(true);
  }

  public void close() {

    // メインメモリに読み込んだSpriteを消す
    dataManager.instance.unloadSprite();
    // 時間を動かす
    gameManager.instance.stopTime(false);
    // シェアボタンを非表示にしておく
    shareBtnSetActive(false);
    gameObject.SetActive(false);
    // 拭くのタイミングでメモリ開放
    System.GC.Collect();
    // BGMを止めておく
    soundManager.instance.StopBgm2();
    // 広告を元の大きさに戻しておく
    admobManager.instance.bannerSetActive(true);

    // チュートリアルがくると説明しておく
    gameManager.instance.tutorial(tutorialType.finishFirstStory, 0);
  }


  public void shareBtnSetActive(bool isShow) {
    if (!dataManager.instance.saveObj.endSocialShare || !dataManager.instance.saveObj.endReview) {
      shareAnim.SetBool(anim_showShareBtn, isShow);
    } else {
      shareAnim.SetBool(anim_showShareBtn, false);
    }
  }

  private void clickShareBtn() {
    // ローカルデータを参照してシェアの必要があるのか評価の必要があるのかを見る
    if (!dataManager.instance.saveObj.endSocialShare) {
      // Each chooser gets a callback that hides the share button, and close runs straight after in
      // either branch.
      gameManager.instance.socialShareChoser(() => { shareAnim.SetBool(anim_showShareBtn, false); });
    } else if (!dataManager.instance.saveObj.endReview) {
      gameManager.instance.hyoukaChoser(() => { shareAnim.SetBool(anim_showShareBtn, false); });
    }
    close();
  }
}

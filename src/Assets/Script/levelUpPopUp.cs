/*
 * Shows the level-up popup: a title, up to showGoalTxt.Length unlock messages, and an optional
 * story button. It also pauses game time and hides the ad banner while the popup is open.
 * setContents fills the content, plays the sound and calls show. The close button stays hidden
 * until endStartAnime runs. When the popup is hidden, it may chain to a share popup or a review
 * popup, based on the storyID taken from this level's story unlock.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class levelUpPopUp : MonoBehaviour {
  [SerializeField] public Text clearGoalTxt;
  [SerializeField] public GameObject[] showGoalObj;
  [SerializeField] public Text[] showGoalTxt;
  [SerializeField] private Animator anim;
  [SerializeField] public Button close;
  [SerializeField] public GameObject bg;
  /// <summary>
  /// The trigger name is hashed once, so SetTrigger does not rehash the string on each show.
  /// </summary>
  readonly int anim_showPopUp = Animator.StringToHash("showPopUp");
  [SerializeField] public Button storyBtn;
  [SerializeField] public Text storyBtnTxt;
  [SerializeField] public animateMenuPanels panels;
  private int storyID;

  private string shareTxt = string.Empty;
  /// <summary>
  /// With complete_after_txt below, this builds the title. For example, level 5 gives "目標05達成！".
  /// </summary>
  readonly string complete_before_txt = "目標";
  readonly string complete_after_txt = "達成！";


  void Awake() {
    // Closing resumes time and brings the banner back, undoing what setContents and show did.
    close.onClick.AddListener(() => { hidePopUp(); gameManager.instance.stopTime(false); admobManager.instance.bannerSetActive(true); });
    storyBtn.onClick.AddListener(clickStoryBtn);
    // Hidden until endStartAnime, so the popup cannot be closed while it animates in.
    close.gameObject.SetActive(false);
  }

  // 抽象命令
  public void init(int level) {
    // level is an index into levelState.param; the title uses that row's own level field.
    setContents(dataManager.instance.levelState.param[level]);
  }

  // 見る人が読むラッパー
  public void setContents(status_level.Param content) {
    // Cleared so that hidePopUp reacts only to a story unlocked by this level-up.
    storyID = 0;
    // レベルアップ後が最大レベルだった場合
    bool isMaxLevel = (dataManager.instance.saveObj.nowLevel == dataManager.instance.levelState.param[dataManager.instance.levelState.param.Count - 1].level);

    // Compares the saved nowLevel with the last row's level, so nowLevel must already be updated
    // when this runs.
    if (isMaxLevel) {
      shareTxt = "全目標達成！！！";
    } else {
      shareTxt = complete_before_txt + content.level.ToString("00") + complete_after_txt;
    }

    clearGoalTxt.text = shareTxt;
    storyBtn.gameObject.SetActive(false);
    // 配列の残りを炙り出す
    for (int i = 0; i < this.showGoalTxt.Length; i++) {
      showGoalObj[i].SetActive(false);
      // Empty slots stay hidden.
      if (content.release[i] == levelDataGoal.empty) continue;
      // 文字列を空で初期化
      string txt = string.Empty;

      switch (content.release[i]) {
        case levelDataGoal.item:
          txt = "新しいアイテムが購入できるようになりました";
          break;
        case levelDataGoal.table:
          txt = "新しいテーブルが購入できるようになりました";
          break;
        case levelDataGoal.food:
          txt = "新しいたべものが購入できるようになりました";
          break;
        case levelDataGoal.field:
          txt = "フィールド拡張が購入できるようになりました";
          break;
        case levelDataGoal.room:
          txt = "新しい部屋が購入できるようになりました";
          break;
        case levelDataGoal.story:
          txt = "新しいストーリーが見れるようになりました";
          if (isMaxLevel) {
            storyBtnTxt.text = "最後のストーリーを見る";
          }
          storyBtn.gameObject.SetActive(true);
          // シェア企画の２話目は特別に見れないようにしとく
          storyID = content.release_count[i];
          // The special second story stays hidden until hasStory marks it as owned; hiding it
          // clears txt, so the slot remains hidden.
          if (storyID == gameManager.instance.sharaServiceSecondStoryID && !dataManager.instance.saveObj.hasStory[gameManager.instance.sharaServiceSecondStoryID]) {
            showGoalObj[i].SetActive(false);
            storyBtn.gameObject.SetActive(false);
            txt = string.Empty;
          }

          break;
        case levelDataGoal.money:
          // This only shows the amount; no money is added here.
          txt = content.release_count[i].ToString() + "コインゲットしました";
          break;
      }

      // A slot becomes visible only when its goal produced a message.
      if (txt != string.Empty) {
        showGoalObj[i].SetActive(true);
        showGoalTxt[i].text = txt;
      }
    }

    soundManager.instance.PlaySe("complete_goal", soundManger_clipState.SE);
    //time止める
    gameManager.instance.stopTime(true);
    show();
    commentManager.instance.showEvent(commentEvent.levelUp, contentsType.level, 0);
  }


  public void clickStoryBtn() {
    gameManager.instance.showStory(storyID);
    hidePopUp();
  }



  public void show() {
    admobManager.instance.bannerSetActive(false);
    bg.SetActive(true);
    gameObject.SetActive(true);
    // Waits 0.3 seconds after activation before triggering the show animation.
    StartCoroutine(fieldSean.instance.delay(0.3f, () => {
      anim.SetTrigger(anim_showPopUp);
    }));
  }


  public void endStartAnime() {
    close.gameObject.SetActive(true);
  }



  public void hidePopUp() {
    bg.SetActive(false);
    // ボタンを消すことで連打事故を防ぐ
    close.gameObject.SetActive(false);
    gameObject.SetActive(false);
    // シェアシナリオが終わってないかつ、その内容のストーリーじゃない、シェアしない仕様の話でこのpopUpを表示させた場合振り見出しない
    if (!dataManager.instance.saveObj.endSocialShare && storyID > 2 && storyID % 2 == 0) {
      gameManager.instance.shareSpecialPopUp();
    } else if (!dataManager.instance.saveObj.endReview && storyID > 0 && storyID % 3 == 0) {
      gameManager.instance.hyoukaSpecialPopUp();
    }
  }



  private void endAnime() {
    StartCoroutine(fieldSean.instance.delay(0.5f, () => {
      gameObject.SetActive(false);
    }));
  }
}

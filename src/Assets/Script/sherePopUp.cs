/*
 * Shows a message balloon with a share button and a close button, giving each showing fresh
 * listeners. setUpAndShow sets both texts, clears old listeners, adds the given callbacks and
 * always adds hide to close, then activates the object. hide clears the listeners again and
 * deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class sherePopUp : MonoBehaviour {

  [SerializeField] private Button closeBtn;
  [SerializeField] private Button shareBtn;
  [SerializeField] private Text shareTxtRender;
  [SerializeField] private Text balloonTxtRender;



  public void setUpAndShow(string balloonTxt, string shareBtnTxt = null, UnityAction btnCallBack = null, UnityAction closeCallBack = null) {

    // 設定されるテキストがあったら代わりその文字にする
    shareTxtRender.text = (shareBtnTxt != null) ? shareBtnTxt : "OK";
		balloonTxtRender.text = balloonTxt;

    // 前回の情報が残ってるかもしれないので記憶をすべて削除して初期化して
    init();

    // サーブされたメソッドが存在しているなら設定する
    if (btnCallBack != null) shareBtn.onClick.AddListener(btnCallBack);
    // closeCallBack is added before hide, so it runs first, while the pop-up is still active.
    if (closeCallBack != null) closeBtn.onClick.AddListener(closeCallBack);
    // アクティブ化した時に必ず閉じる処理は設定しておく。
    closeBtn.onClick.AddListener(hide);

    gameObject.SetActive(true);
  }


  // イベントまとめて消して初期化
  private void init() {
    shareBtn.onClick.RemoveAllListeners();
    closeBtn.onClick.RemoveAllListeners();
  }


  // 表示を閉じる
  public void hide() {
    init();
    gameObject.SetActive(false);
  }



}

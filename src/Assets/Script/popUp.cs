/*
 * Shows a pop-up that hosts one borrowed content object at a time. init reparents the content
 * under inner, and show activates the pop-up and fires its show trigger. Any deactivation runs
 * OnDisable, which returns the content to pool and empties the slot.
 */
using UnityEngine;
using UnityEngine.UI;
public class popUp : MonoBehaviour {

  [SerializeField] private Animator anim;
  private GameObject contents;
  [SerializeField] private GameObject inner;
  [SerializeField] private GameObject pool;
  [SerializeField] public Button btn;
  readonly int anim_showPopUp = Animator.StringToHash("showPopUp");

  void Awake() {
    btn.onClick.AddListener(hidePopUp);
  }


  public void init(GameObject _contents) {
    if (contents != null) {
      Debug.LogError("class popUp : contetns内が空じゃないのに呼び出してるよ");
    }
    contents = _contents;
    // Passing false keeps the content's local layout relative to inner rather than its world
    // position.
    _contents.transform.SetParent(inner.transform, false);
  }



  /* conetentsをセットしていれば呼び出せる外が見できる便利スクリプト */
  public void show() {
    this.gameObject.SetActive(true);
    anim.SetTrigger(anim_showPopUp);
  }



  /* ポップアップ外から呼び出せ入れるやつ */
  public void hidePopUp() {
    this.gameObject.SetActive(false);
  }



  /* 外からも呼び出せるけど表示完了時に呼び出すのが適切な消し方 */
  private void endAnime() {
    this.gameObject.SetActive(false);
  }



  /* 非表示状態になったら中身をプールに戻す */
  void OnDisable() {
    contents.transform.SetParent(pool.transform, false);
    contents = null;
  }
}

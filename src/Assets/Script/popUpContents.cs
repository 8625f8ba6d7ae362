/*
 * Base for pop-up content: it wires the optional button and closePopUpEvent to the owning popUp's
 * hidePopUp, so subclasses close the pop-up by calling closePopUp.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class popUpContents : MonoBehaviour {

  [SerializeField] public popUp popUp;
  [SerializeField] public Button btn;
  public UnityEvent closePopUpEvent;

  protected virtual void Awake() {
    if (btn != null) {
      btn.onClick.AddListener(this.popUp.hidePopUp);
    }
    closePopUpEvent.AddListener(this.popUp.hidePopUp);
  }

  protected void closePopUp() {
    closePopUpEvent.Invoke();
  }
}

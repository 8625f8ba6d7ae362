/*
 * Sets gameManager.instance.isShowUI to true when a drag starts and on every drag event, and back
 * to false when the drag ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class scrollRectCheckDrug : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler {


  public void OnBeginDrag(PointerEventData data) {
    gameManager.instance.isShowUI = true;
  }



  public void OnDrag(PointerEventData data) {
    gameManager.instance.isShowUI = true;
  }



  public void OnEndDrag(PointerEventData data) {
    gameManager.instance.isShowUI = false;
  }

}

/*
 * Clicking the icon removes its whole game object from the scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class field_NewCharaIcon : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        // Passing gameObject rather than this removes the icon itself, not just this component.
        Destroy(this.gameObject);
    }
}

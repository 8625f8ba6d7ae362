/*
 * Shows story text in a UI Text component. OnEnable clears it, and showText stops any running text
 * coroutine and writes the whole string at once. A pointer press puts the pending string into the
 * Text and then empties it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class storyBord_text : MonoBehaviour, IPointerDownHandler {
    public float txtSpeed;
    [SerializeField]
    private Text storyTxt;
	private Coroutine showTxtCoroutine;
    private string showTxtString = string.Empty;

    private void OnEnable()
    {
        storyTxt.text = string.Empty;
    }
    public void OnPointerDown(PointerEventData eventData)
    {

        // An empty pending string means nothing is waiting, so a press leaves the text as it is.
        if (showTxtString == string.Empty)
        {
            return;
        }
        if (showTxtCoroutine != null)
        {
            StopCoroutine(showTxtCoroutine);
        }
        storyTxt.text = showTxtString;
        showTxtString = string.Empty;
    }

    public void showText(string text,bool noMove = false)
    {
        if (showTxtCoroutine != null)
        {
            StopCoroutine(showTxtCoroutine);
        }
        if (noMove)
        {
            storyTxt.text = text;
            return;
        }
        storyTxt.text = text;
    }

}

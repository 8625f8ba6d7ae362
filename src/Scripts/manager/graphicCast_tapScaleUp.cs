/*
 * Enlarges a button's tappable area at startup. It adds a child whose rect is the button's size
 * multiplied by scale, then makes a GraphicCast on that child the button's target graphic.
 */
using UnityEngine;
using UnityEngine.UI;

public class graphicCast_tapScaleUp : MonoBehaviour
{
    [SerializeField] private Button targetBtn;
    [SerializeField] private Vector2 pivot;
    [SerializeField] private Vector2 scale;

    private void Awake()
    {
        ExtendSize(targetBtn, scale, pivot);
    }

    private void ExtendSize(Button button, Vector2 scale, Vector2 pivot)
    {
        GameObject newGameObject = new GameObject("GraphicCast");
        newGameObject.transform.SetParent(button.transform);
        var size = button.gameObject.GetComponent<RectTransform>().sizeDelta;
        RectTransform rectTransform = newGameObject.AddComponent<RectTransform>();
        rectTransform.localPosition = Vector3.zero;
        rectTransform.localScale = Vector3.one;
        // For example, a 100x40 button with scale (1.5, 2) gets a 150x80 area, and pivot decides
        // how that area sits around the button's local origin.
        size.x *= scale.x;
        size.y *= scale.y;
        rectTransform.sizeDelta = size;
        rectTransform.pivot = pivot;

        GraphicCast graphicCast = newGameObject.AddComponent<GraphicCast>();
        button.targetGraphic = graphicCast;
    }
}

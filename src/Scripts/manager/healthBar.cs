/*
 * Shows a count from 0 to maxHelth by sliding a bar along x. Awake takes the bar's starting x as
 * the full position, computes how far one point moves it, and sets the bar to empty. Subclasses
 * then call addCountAndMoveBar with the current count.
 */
using UnityEngine;

public class healthBar : MonoBehaviour
{
    [SerializeField] private RectTransform progressBarRectTransform;
    [SerializeField] protected int maxHelth;

    private Vector3 originalPos = Vector3.zero;
    private float minValue;
    private float maxValue;
    private float oneMove;

    protected virtual void Awake()
    {
        if (maxHelth == 0)
        {
            Debug.LogError("healthBar_width.cs maxHelthが空だよ");
        }

        originalPos = progressBarRectTransform.localPosition;
        maxValue = progressBarRectTransform.localPosition.x;
        minValue = maxValue - progressBarRectTransform.rect.width;
        // This is the x distance per point: for example, a width of 200 and maxHelth of 50 give 4.
        oneMove = mapValue(0, maxHelth, minValue, maxValue);
        originalPos.x = minValue;
        progressBarRectTransform.localPosition = originalPos;
    }

    private float mapValue(float inMin, float inMax, float outMin, float outMax)
    {
        return (outMax - outMin) / (inMax - inMin);
    }

    protected void addCountAndMoveBar(int count ,bool noAnime = true)
    {
        // Count is absolute, not added to the last value: with a step of 4, a count of 10 sits 40
        // right of empty, and the clamp keeps the bar between empty and full.
        float moveValue = Mathf.Clamp(oneMove * count + minValue, minValue, maxValue);
        originalPos.x = moveValue;
        progressBarRectTransform.localPosition = originalPos;
    }
}

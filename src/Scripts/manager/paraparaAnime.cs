/*
 * Plays a frame-by-frame sprite animation on a SpriteRenderer from a single coroutine that ticks
 * every speed seconds. After a chosen number of full cycles it can add an extra pause. Frames stop
 * advancing while the game's time is stopped. Starting or stopping replaces whatever animation was
 * running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class paraparaAnime : MonoBehaviour
{
    [SerializeField] protected SpriteRenderer render;
    private int animationCount;

    private Coroutine animationCoroutine;
    private float nowInterval;

    public void _stopAnime(Sprite defaultSprite = null)
    {
        if (animationCoroutine != null)
        {
            StopCoroutine(animationCoroutine);
        }

        animationCoroutine = null;
        // With no argument this sets the sprite to null, clearing the renderer.
        render.sprite = defaultSprite;
    }

    ///<summary>
    /// spriteにspriteを代入するループ
    /// intervalはroopの頭で空ける
    /// interValRoopMaxCountはinterValを入れたあとにinterval秒空ける回数
    /// 0の場合はinterval空けずにループする
    /// ※デフォの場合最後に画像を入れた後にintervalを入れる　　
    ///</summary>
    public void _startAnime(Sprite[] sprite, float speed, int interValRoopMaxCount = 0, float _interval = 0)
    {
        if (sprite.Length == 0)
        {
            return;
        }

        // This local is captured by the closure, so each _startAnime call gets its own cycle
        // count, while animationCount and nowInterval live on the component.
        int nowInterValRoopCount = 0;
        nowInterval = 0;
        animationCount = 0;
        if (animationCoroutine != null)
        {
            StopCoroutine(animationCoroutine);
        }

        animationCoroutine = StartCoroutine(loop(speed, () =>
        {
            // While paused the tick returns early, so the frame index does not advance and the
            // animation resumes from the same frame.
            if (gameManager.instance.isStopTime)
            {
                return;
            }

            render.sprite = sprite[animationCount];
            animationCount++;
            if (animationCount >= sprite.Length)
            {
                animationCount = 0;
                // If either the interval or the cycle count is zero, frames loop with no extra
                // pause.
                if (_interval == 0 || interValRoopMaxCount == 0)
                {
                    return;
                }

                nowInterValRoopCount++;
                // Example: with a max count of 2 and an interval of 1, the end of every second
                // cycle sets nowInterval to 1. The next frame then waits one extra second, and
                // that frame's tick resets nowInterval to 0.
                if (nowInterValRoopCount >= interValRoopMaxCount)
                {
                    nowInterval = _interval;
                    nowInterValRoopCount = 0;
                }
            }
            else if (nowInterValRoopCount < interValRoopMaxCount)
            {
                nowInterval = 0;
            }
        }));
    }

    private IEnumerator loop(float waitTime, System.Action action)
    {
        // The fixed wait is cached once and reused. The interval wait is created each pass because
        // nowInterval can change between ticks.
        var waitSeconds = new WaitForSeconds(waitTime);

        while (true)
        {
            yield return new WaitForSeconds(nowInterval);
            action();
            yield return waitSeconds;
        }
    }
}

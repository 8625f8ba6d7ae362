/*
 * Makes a SpriteRenderer blink by stepping its alpha between minAlpha and maxAlpha every 0.05 s.
 * Each cycle fades in, holds half a second, fades out, then waits for interval. The loop restarts
 * on each enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class brinkObject : MonoBehaviour
{
    [SerializeField] private float animeTime;
    [SerializeField] private float interval;
    [SerializeField] private float maxAlpha;
    [SerializeField] private float minAlpha;

    [SerializeField] private SpriteRenderer render;

    private void OnEnable()
    {
        //通常の演出
        StopAllCoroutines();
        StartCoroutine(flashSprites(render, animeTime, interval));
    }

    ///<summary>
    ///spriteのアルファ値を点滅させるloop
    ///</summary>
    private IEnumerator flashSprites(SpriteRenderer _sprites, float _animeTime, float _interval)
    {
        // loopTime is the number of 0.05 s steps in animeTime, and addAlpha spreads a full alpha
        // of 1 over them. For example, animeTime 1 gives 20 steps of 0.05. With min 0.2 and max 1,
        // one fade then takes about 16 steps, or 0.8 s.
        float loopTime = _animeTime / 0.05f;
        float addAlpha = 1f / loopTime;
        while (true)
        {
            yield return StartCoroutine(fadeIn(render, _animeTime, loopTime, addAlpha));
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(fadeOut(render, _animeTime, loopTime, addAlpha));
            yield return new WaitForSeconds(_interval);
        }
    }

    ///<summary>
    ///spriteのアルファ値を_animeTimeの時間かけてフェードインさせるCoroutine
    ///</summary>
    private IEnumerator fadeIn(SpriteRenderer _sprites, float _animeTime, float _loopTime, float _addAlpha)
    {
        Color color = _sprites.color;
        color.a = minAlpha;
        _sprites.color = color;

        while (color.a < maxAlpha)
        {
            color.a += _addAlpha;
            _sprites.color = color;
            yield return new WaitForSeconds(0.05f);
        }

        // The last step can overshoot maxAlpha, so the value is snapped back to it exactly.
        color.a = maxAlpha;
        _sprites.color = color;
    }

    ///<summary>
    ///spriteのアルファ値を_animeTimeの時間かけてフェードアウトさせるCoroutine
    ///</summary>
    private IEnumerator fadeOut(SpriteRenderer _sprites, float _animeTime, float _loopTime, float _addAlpha)
    {
        Color color = _sprites.color;
        color.a = maxAlpha;
        _sprites.color = color;
        while (color.a >= minAlpha)
        {
            color.a -= _addAlpha;
            _sprites.color = color;
            yield return new WaitForSeconds(0.05f);
        }

        // Snaps back after the last decrement, which leaves alpha below minAlpha.
        color.a = minAlpha;
        _sprites.color = color;
    }
}

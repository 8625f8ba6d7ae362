/*
 * Animates the field's chikuwa sprite according to the food state. allEmptyFood and
 * userClickHasFood set isEmpty. After a 20-second wait through fieldSean's delay helper, a random
 * setting plays from slow when empty or from other otherwise. isAnime blocks overlapping plays
 * until an endTime timer or stopAnime resets the sprite to idle and the animator's popChikuwa
 * flag. The first empty-food call may show omochi instead, hiding this sprite until food is added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class field_chikuwa : paraparaAnime
{
    [SerializeField]
    private chikuwaAnimeSetting[] slow;
    [SerializeField]
    private chikuwaAnimeSetting[] other;

    [SerializeField]
    private Animator anim;

    [SerializeField]
    private Sprite idleSprite;

    [SerializeField]
    private field_omochi omochi;

    private bool isAnime;
    private bool isEmpty;

    Coroutine chikuwaAnimeCorutine;

    Coroutine endAnimationCorutine;

    readonly int anim_popChikuwa = Animator.StringToHash("popChikuwa");

    private bool isFirstLoad = true;
    private bool isShowOmochiAndChikuwa = true;

    /// <summary>
    /// One play setting: name loads the sprites, useAnime picks frame animation or a single sprite,
    /// speed, intervalCount and interval go to _startAnime, and an endTime above 0 schedules a
    /// return to idle.
    /// </summary>
    [System.Serializable]
    struct chikuwaAnimeSetting
    {
        [SerializeField]
        public string name;
        public float speed;
        public int intervalCount;
        public float interval;
        public bool useAnime;
        public float endTime;
    }

    private void Awake()
    {
        // z follows y times 0.02, so sprites lower on screen get a smaller z.
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.y * 0.02f);
    }

    void chikuwaStartAnime(chikuwaAnimeSetting animation)
    {
        if (this.isAnime)
        {
            return;
        }

        this.isAnime = true;

        anim.SetBool(anim_popChikuwa,false);

        if (animation.useAnime)
        {
            _startAnime(dataManager.instance.loadSliceSprite(contentsType.chikuwa,animation.name), animation.speed, animation.intervalCount, animation.interval);
        }
        else
        {
            render.sprite = dataManager.instance.loadSprite(contentsType.chikuwa, animation.name);
        }

        // With an endTime of 0 or less, no end is scheduled, and isAnime stays set until it is
        // cleared elsewhere.
        if (animation.endTime > 0)
        {
            endAnimationCorutine = StartCoroutine(endAnime(animation.endTime));
        }
    }

    IEnumerator endAnime(float endTime)
    {
        yield return new WaitForSeconds(endTime);

        _stopAnime(idleSprite);

        anim.SetBool(anim_popChikuwa, true);
        this.isAnime = false;
    }

    void stopAnime()
    {
        if (chikuwaAnimeCorutine != null)
        {
            StopCoroutine(chikuwaAnimeCorutine);
        }

        _stopAnime(idleSprite);

        anim.SetBool(anim_popChikuwa, true);
        this.isAnime = false;

        startCikuwaAnimeCorutine();
    }

    public void allEmptyFood()
    {
        if (endAnimationCorutine != null)
        {
            StopCoroutine(endAnimationCorutine);
            _stopAnime(idleSprite);
            this.isAnime = false;
        }

        this.isEmpty = true;

        if (this.isFirstLoad)
        {
            // Range(0, 100) > 85 holds for 86..99, a 14-in-100 chance that omochi shows and this
            // sprite is hidden.
            this.isShowOmochiAndChikuwa = UnityEngine.Random.Range(0, 100) > 85;
            this.isFirstLoad = false;

            this.omochi.show(isShowOmochiAndChikuwa);

            if (this.isShowOmochiAndChikuwa)
            {
                this.render.enabled = false;
            }
            else
            {
                chikuwaStartAnime(slow[UnityEngine.Random.Range(0, slow.Length)]);
            }
        }
        else
        {
            // Later empty-food calls only schedule the next play.
            startCikuwaAnimeCorutine();
        }
    }

    public void userClickHasFood()
    {
        if (this.isShowOmochiAndChikuwa)
        {
            this.isShowOmochiAndChikuwa = false;
            this.render.enabled = true;
            this.omochi.show(isShowOmochiAndChikuwa, true);
        }

        this.isEmpty = false;
        // Resets to idle and schedules the next play 20 s later.
        stopAnime();
    }

    void startCikuwaAnimeCorutine()
    {
        if (endAnimationCorutine != null)
        {
            StopCoroutine(endAnimationCorutine);
        }

        if (chikuwaAnimeCorutine != null)
        {
            StopCoroutine(chikuwaAnimeCorutine);
        }

        // Started on this component, so the StopCoroutine calls above can cancel it;
        // fieldSean.instance must exist by then.
        chikuwaAnimeCorutine = StartCoroutine(fieldSean.instance.delay(20f, () =>
        {
            if (isEmpty)
            {
                chikuwaStartAnime(slow[UnityEngine.Random.Range(0, slow.Length)]);
            }
            else
            {
                chikuwaStartAnime(other[UnityEngine.Random.Range(0, other.Length)]);
            }
        }));
    }
}

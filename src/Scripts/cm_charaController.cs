/*
 * Spawns a clickable walking character that pays money and may open a link. Start keeps the
 * collider off while it loads bunneyInfo and a sprite from the "bunney" bundle, then picks an icon
 * index that rotates through info.sprites across runs via PlayerPrefs. The character then walks in
 * from just right of the screen through movePositions. A click stops it, shows the effect and
 * money popup, opens the platform URL for that index after a second, and destroys everything.
 * Reaching the end of the path, or resuming the app after a click, also destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class cm_charaController : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    GameObject[] movePositions;
    [SerializeField]
    cm_chara chara;
    [SerializeField]
    GameObject effect;

    [SerializeField]
    GameObject fieldGetMoneyWrap;
    [SerializeField]
    field_howGetMoney fieldGetMoney;

    Coroutine finishCorutine;
    private bunneyInfo info;
    /// <summary>
    /// Shared index into info.sprites, urls_iOS and urls_Android; it stays 0 on the first run.
    /// </summary>
    private int targetIconCount = default(int);

    /// <summary>
    /// PlayerPrefs key that holds the index used last time.
    /// </summary>
    static readonly string beforeIconCountPrfx = "cm_charaController_beforeIconCount";

    /// <summary>
    /// Overrides the serialized references; movePositions is read only in startMoveChara, after
    /// Start's loads finish.
    /// </summary>
    public void init(GameObject fieldGetMoneyWrap, field_howGetMoney fieldGetMoney, GameObject[] movePositions)
    {
        this.fieldGetMoneyWrap = fieldGetMoneyWrap;
        this.fieldGetMoney = fieldGetMoney;
        this.movePositions = movePositions;
    }

    void Awake()
    {
        // Subscribed in Awake so the end of the walk path calls destroyObj.
        chara.finishMoveEvent.AddListener(charaMoveFinish);
    }
    IEnumerator Start()
    {
        // The collider stays off during loading so no click reaches OnPointerClick before info and
        // the icon index are set.
        chara.gameObject.GetComponent<BoxCollider2D>().enabled = false;

        // Filled by the loader callback; if it stays null the coroutine ends with the collider off
        // and the character never moves.
        bunneyInfo info = null;
        yield return StartCoroutine(assetLoader.instance.load<bunneyInfo>(
            "bunney", "bunneyInfo", (bunneyInfo a) =>
        {
            info = a;
        }));

        if(info != null)
        {
            this.info = info;

            if (PlayerPrefs.HasKey(beforeIconCountPrfx))
            {
                targetIconCount = PlayerPrefs.GetInt(beforeIconCountPrfx);
                targetIconCount++;
                // Rotation example: saved 2 with 3 sprites gives 3, which is past the last index
                // 2, so it wraps to 0; with no saved key 0 is stored.
                if (targetIconCount > this.info.sprites.Length - 1)
                    targetIconCount = 0;
            }

            PlayerPrefs.SetInt(beforeIconCountPrfx, targetIconCount);
        }
        else
        {
            yield break;
        }

        Sprite s1 = null;
        yield return StartCoroutine(assetLoader.instance.load<Sprite>(
            "bunney", "bunney", (Sprite a) =>
        {
            s1 = a;
        }));
        if (s1 != null && targetIconCount >= 0)
        {
            chara.init(s1, this.info.sprites[targetIconCount]) ;

        }
        else
        {
            yield break;
        }

        // The collider is enabled only once the path is set.
        startMoveChara();
        chara.gameObject.GetComponent<BoxCollider2D>().enabled = true;
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        chara.stopMove();

        // Disabling the collider stops a second click from paying again.
        chara.gameObject.GetComponent<BoxCollider2D>().enabled = false;

        var v = chara.gameObject.transform.position;
        // The money popup sits 1.5 world units above the character.
        v.y += 1.5f;
        fieldGetMoneyWrap.transform.position = v;

        effect.SetActive(true);

        soundManager.instance.PlaySe("get_present", soundManger_clipState.SE);
        gameManager.instance.addAndShowMoney(gameManager.instance.PresentGetMoney, false);
        fieldGetMoney.howGetMoney(gameManager.instance.PresentGetMoney);

        // Stored so destroyObj can stop it and OnApplicationPause can tell that a click already
        // happened.
        finishCorutine = StartCoroutine(delayClick());
    }

    IEnumerator delayClick()
    {
        yield return new WaitForSeconds(1.0f);

        // The URL arrays are indexed with the sprite index, so each needs an entry for every
        // sprite; an empty entry skips the link and its extra wait.
        string url = (Application.platform == RuntimePlatform.IPhonePlayer) ? info.urls_iOS[targetIconCount] : info.urls_Android[targetIconCount];
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
            yield return new WaitForSeconds(1.0f);
        }

        effect.SetActive(false);
        destroyObj();
    }

    public void charaMoveFinish()
    {
        destroyObj();
    }

    /// <summary>
    /// On resume, for example after OpenURL sent the app to the background, a clicked character is
    /// destroyed at once.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (finishCorutine != null)
            {
                destroyObj();
            }
        }
    }

    /// <summary>
    /// The listener is removed before destroyChara, and the character is moved back to the spawn
    /// point.
    /// </summary>
    void destroyObj()
    {
        chara.finishMoveEvent.RemoveListener(charaMoveFinish);

        if (finishCorutine != null)
            StopCoroutine(finishCorutine);

        chara.destroyChara();

        chara.transform.position = firstLoadPos();

        Destroy(gameObject);
    }

    void startMoveChara()
    {
        int count = 0;

        chara.transform.position = firstLoadPos();

        chara.gameObject.SetActive(true);

        // The first point starts the walk; the rest are queued in array order.
        chara.startMove(movePositions[count].transform.position);
        for (count = 1; count < movePositions.Length; count++)
        {
            chara.addNextPosition(movePositions[count].transform.position);
        }
    }
    Vector3 firstLoadPos()
    {
        Vector3 firstPos = Vector3.zero;

        // Viewport (1.1, 0.8) lies just past the right screen edge at 80% height; z is then forced
        // to 0 for the 2D plane.
        firstPos.x = 1.1f;
        firstPos.y = 0.8f;

        // コレカメラの位置換算が大事・・・！
        firstPos = Camera.main.ViewportToWorldPoint(firstPos);

        firstPos.z = 0;

        return firstPos;
    }
}

/*
 * Moves a 2D character toward a queue of waypoints on each tick of gameManager's myUpdate event,
 * and flips its sprite every 0.8 seconds while it moves. startMove makes the body kinematic and
 * sets the first target. addNextPosition queues later targets, and one is taken each time the
 * character comes within 0.15 units of its current target. Once only two queued points remain, a
 * coroutine checks every 2 seconds and invokes finishMoveEvent after the character leaves the
 * viewport. destroyChara clears the sprites, queue and coroutines, deactivates the object and
 * restores its starting physics and layers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class cm_chara : MonoBehaviour
{
    [HideInInspector]
    public UnityEvent finishMoveEvent;
    [SerializeField]
    protected Rigidbody2D rigid;
    [SerializeField]
    protected SpriteRenderer render;
    [SerializeField]
    protected SpriteRenderer iconRender;

    private Vector2 targetPos = default(Vector2);
    private List<Vector2> targetPosPool = new List<Vector2>();

    Vector3 movePos = Vector3.zero;

    Coroutine outOfScreenDestroyCharaCoroutine;
    Coroutine flipAnimeCoroutine;
    WaitForSeconds animeSpeed = new WaitForSeconds(0.8f);

    bool isSetFirstTimePos;


    void Awake()
    {
        // Depth follows height: a y of 5 gives a z of 0.1, and myUpdate keeps this in step while
        // moving.
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.y * 0.02f);

        init();
    }

    void OnEnable()
    {
        // Moving on the manager's event instead of Update lets isStopTime pause every character;
        // removing the listener in OnDisable keeps inactive characters off it.
        gameManager.instance.myUpdate.AddListener(myUpdate);
    }

    void OnDisable()
    {
        gameManager.instance.myUpdate.RemoveListener(myUpdate);
    }


	public void init (Sprite charaSprite , Sprite iconSprite ) {
		render.sprite = charaSprite;
		iconRender.sprite = iconSprite;
	}
    private void init()
    {
        rigid.bodyType = RigidbodyType2D.Dynamic;

        // 最初は地面のオブジェと一緒に動かす
        render.sortingLayerName = "under";
        iconRender.sortingLayerName = "under";
    }

    void myUpdate()
    {
        if (gameManager.instance.isStopTime)
            return;

        // A zero target means no target, which is how stopMove halts movement.
        if (targetPos != Vector2.zero)
        {
            if (targetPosPool.Count > 0)
            {
                var d = Vector2.Distance(transform.position, targetPos);

                // With an empty queue the character keeps steering toward its last target instead
                // of advancing.
                if (d < 0.15f)
                {
                    // The first arrival moves both renderers from the "under" layer to "front".
                    if (isSetFirstTimePos)
                    {
                        isSetFirstTimePos = false;
                        changeSprite("front");
                    }

                    targetPos = targetPosPool[0];
                    targetPosPool.RemoveAt(0);
                    // The exit check starts exactly when two waypoints are left after taking one.
                    if (targetPosPool.Count == 2)
                        outOfScreenDestroyChara();
                }
            }

            // Steps one unit per second along the angle to the target: for a target straight to
            // the right, r is 0 and only x grows, by deltaTime.
            float r = Mathf.Atan2(targetPos.y - transform.position.y, targetPos.x - transform.position.x);
            movePos = transform.position;
            movePos.x += Time.deltaTime * Mathf.Cos(r);
            movePos.y += Time.deltaTime * Mathf.Sin(r);
            movePos.z = transform.position.y * 0.02f;
            transform.position = movePos;
        }
    }

    public void startMove(Vector2 pos)
    {
        // A null sprite marks a destroyed character, so it cannot be started.
        if (render.sprite == null)
            return;

        isSetFirstTimePos = true;
        // Kinematic stops physics from pushing the body while the code moves it.
        rigid.bodyType = RigidbodyType2D.Kinematic;

        targetPos = pos;
        startAnime();
    }

    public void stopMove()
    {
        stopAnime();
        targetPos = Vector2.zero;
    }

    public void addNextPosition(Vector2 pos)
    {
        targetPosPool.Add(pos);
    }

    public void clearNextPosition() 
    {
        if (targetPosPool.Count > 0) targetPosPool.Clear();
    }

    public void changeSprite(string name)
    {
        render.sortingLayerName = name;
        iconRender.sortingLayerName = name;
    }

    void stopAnime()
    {
        if (flipAnimeCoroutine != null)
            StopCoroutine(flipAnimeCoroutine);
    }
    void startAnime()
    {
        flipAnimeCoroutine = StartCoroutine(_startAnime());
    }
    IEnumerator _startAnime()
    {
        while (true)
        {
            yield return animeSpeed;
            render.flipX = !render.flipX;
        }
    }

    public void outOfScreenDestroyChara()
    {
        // Restarting avoids two exit checks running at once.
        if (outOfScreenDestroyCharaCoroutine != null)
            StopCoroutine(outOfScreenDestroyCharaCoroutine);
        outOfScreenDestroyCharaCoroutine = StartCoroutine(_outOfScreenDestroyChara());
    }
    IEnumerator _outOfScreenDestroyChara()
    {
        float margin = 0.4f;
        // The bounds are -0.4 and 1.4 in viewport units, so the character must be well past the
        // screen edge.
        float negativeMargin = 0 - margin;
        float positiveMargin = 1 + margin;

        var waitTime = new WaitForSeconds(2);

        while (true)
        {
            yield return waitTime;

            Vector3 positionInScreen = Camera.main.WorldToViewportPoint(transform.position);
            positionInScreen.z = transform.position.z;

            if (positionInScreen.x <= negativeMargin ||
                positionInScreen.x >= positiveMargin ||
                positionInScreen.y <= negativeMargin ||
                positionInScreen.y >= positiveMargin)
            {
                finishMoveEvent.Invoke();
                yield break;
            }
        }
    }

    public void destroyChara()
    {
        stopMove();

        // Clearing the sprite is what makes startMove refuse this character until new sprites are
        // set.
        render.sprite = null;
        iconRender.sprite = null;

        clearNextPosition();

        if (outOfScreenDestroyCharaCoroutine != null)
            StopCoroutine(outOfScreenDestroyCharaCoroutine);

        gameObject.SetActive(false);

        // Puts back the dynamic body and "under" layers so the object can be reused.
        init();
    }
}

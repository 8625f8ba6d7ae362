/*
 * Pans and zooms an orthographic camera with touch: one finger drags and two fingers pinch. The
 * work runs from a callback registered on gameManager's myUpdate. Both gestures may go past the
 * zoom and pan limits by a slack range, and they set needFixArea. Once no finger is down,
 * fixCameraPosition eases the camera back in small steps each frame. The pan limits are recomputed
 * from baseline limits whenever the zoom changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class pichAndDragAndTap : MonoBehaviour
{
    [SerializeField] protected float maxZoom;
    [SerializeField] protected float minZoom;
    [SerializeField] protected float zoomBoundsRange; //ズームする範囲
    [SerializeField] protected float moveBoundsRange; //移動できる範囲

    [SerializeField] protected float defaultZ;
    [SerializeField] protected float[] moveArea;
    // 上下左右 上が[0]だよ　[0]：maxY、[1]：maxX、[2] : minY、[3]：minX 

    [SerializeField]
    protected Camera cam;

    private float pichDist; // ピンチした距離を保存する変数
    private Vector2 center; // ピンチの中心を保存する変数

    protected Vector2 offset; // タッチ地点の保存
    private bool needFixArea; // エリアに収まっているか
    private float viewPortX;

    // カメラの範囲計算用
    private float[] defaultLimitPosition = new float[4]; // 上下左右 上が[0]だよ [0]：maxY、[1]：maxX、[2] : minY、[3]：minX 

    /// <summary>
    /// The visible half-width is taken as orthographicSize times this factor; it is used to widen
    /// the horizontal limits.
    /// </summary>
    private float viewPortAddX = 1.778f;

    protected virtual void Awake()
    {
        // Stores the serialized limits as the baseline. moveArea and the source array must each
        // have exactly 4 elements, or CopyTo throws or leaves entries stale. gameManager.instance
        // must already exist here.
        setMoveAndMaxZoom(moveArea, maxZoom);
        gameManager.instance.myUpdate.AddListener(myUpdate);
    }

    protected void setMoveAndMaxZoom(float[] aria, float maxCamSize)
    {
        maxZoom = maxCamSize;
        viewPortX = maxZoom * viewPortAddX;
        aria.CopyTo(moveArea, 0);
        moveArea.CopyTo(defaultLimitPosition, 0);
        fixLimitAreaScale();
    }

    protected virtual void myUpdate()
    {
        if (Input.touchCount == 2)
        {
            pinch();
        }
        else if (Input.touchCount == 1)
        {
            drug();
        }
        else if (needFixArea)
        {
            fixCameraPosition();
        }
    }

    // ピンチした時
    protected void pinch()
    {
        Touch touch0 = Input.GetTouch(0);
        Touch touch1 = Input.GetTouch(1);

        // When one finger lifts, offset is reset to the remaining finger, so a drag that follows
        // starts where that finger is and does not jump.
        if (touch0.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Ended)
        {
            if (touch0.phase != TouchPhase.Ended)
            {
                offset = cam.ScreenToWorldPoint(touch0.position);
            }
            else
            {
                offset = cam.ScreenToWorldPoint(touch1.position);
            }
        }


        // タッチ開始時 -> ピンチの前後の距離と中心地点を保存
        if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began)
        {
            pichDist = Vector2.Distance(touch0.position, touch1.position);
            center = cam.ScreenToWorldPoint((touch0.position + touch1.position) / 2);
        }
        // ピンチ中であり、一度でもマウスが動いていた場合
        else if (touch0.phase == TouchPhase.Moved || touch1.phase == TouchPhase.Moved)
        {
            // 今のカメラのズームが範囲内ならズームできるように
            if (cam.orthographicSize < minZoom - zoomBoundsRange || cam.orthographicSize > maxZoom + zoomBoundsRange)
            {
                return;
            }

            float pichDistNew = Vector2.Distance(touch0.position, touch1.position);
            // Spreading the fingers makes ratio greater than 1 and divides the size, which zooms
            // in. For example, 200 to 300 px gives 1.5, so size 6 becomes 4.
            float ratio = pichDistNew / pichDist;

            // 一定ラインを超えないようにzoom値を固定する
            cam.orthographicSize = Mathf.Clamp(cam.orthographicSize / ratio, minZoom - zoomBoundsRange,
                maxZoom + zoomBoundsRange);

            fixLimitAreaScale();

            pichDist = pichDistNew;

            // ピンチで拡大縮小したときに、ピンチの中点が画面の中心から移動しないよう位置を調整する
            Vector2 delta = (center - (Vector2) cam.transform.position) * (1 - ratio);

            // ピンチで拡大した場合に、少し上下が表示されてしまうので場所を調整する 計算は試行錯誤
            Vector3 newP = cam.transform.position - new Vector3(delta.x, delta.y, 0);

            cam.transform.position = new Vector3(
                Mathf.Clamp(newP.x, moveArea[3] - moveBoundsRange, moveArea[1] + moveBoundsRange),
                Mathf.Clamp(newP.y, moveArea[2] - moveBoundsRange, moveArea[0] + moveBoundsRange), defaultZ);
            // The clamp allows moveBoundsRange of slack, so the flag asks for a later ease back
            // inside moveArea.
            needFixArea = true;
        }
    }

    protected void drug()
    {
        Touch touch = Input.GetTouch(0);

        // タッチ開始時はそのタッチした座標をoffsetに保存する
        if (touch.phase == TouchPhase.Began)
        {
            offset = cam.ScreenToWorldPoint(touch.position);
        }

        // タッチ中であり、マウスの位置が動いていた場合
        else if (touch.phase == TouchPhase.Moved)
        {
            Vector2 pos = cam.ScreenToWorldPoint(touch.position);

            // 次に表示する画面の位置をつくる
            Vector2 newPos = (Vector2) cam.transform.position + (offset - pos);

            // カメラの移動範囲を制限する
            cam.transform.position = new Vector3(
                Mathf.Clamp(newPos.x, moveArea[3] - moveBoundsRange, moveArea[1] + moveBoundsRange),
                Mathf.Clamp(newPos.y, moveArea[2] - moveBoundsRange, moveArea[0] + moveBoundsRange), defaultZ);
            needFixArea = true;
        }
    }

    // 画面外を修正するかどうか
    private void fixLimitAreaScale()
    {
        // Zooming in shows less of the world, so the limits widen by the size lost. Example:
        // maxZoom 5 and size 4 give 1 vertically and 1.778 horizontally; at maxZoom the limits
        // equal the baseline.
        float addHeight = maxZoom - cam.orthographicSize;
        float addWidth = viewPortX - (cam.orthographicSize * viewPortAddX);

        moveArea[0] = defaultLimitPosition[0] + addHeight;
        moveArea[1] = defaultLimitPosition[1] + addWidth;
        moveArea[2] = defaultLimitPosition[2] - addHeight;
        moveArea[3] = defaultLimitPosition[3] - addWidth;
    }

    // 要修正の際に戻す
    protected void fixCameraPosition()
    {
        Vector3[] addPos =
        {
            new Vector3(0, 0.1f, 0),
            new Vector3(0.1f, 0, 0),
        };

        // 倍率が制限範囲内に入らなかったら　ゆっくり戻す
        bool[] flag = new bool[3];

        flag[0] = true;
        flag[1] = true;
        flag[2] = true;
        // The zoom is corrected by a pinch distance changed by 8 px. Example: pichDist 200 above
        // max gives 208, ratio 1.04 and a smaller size. Below min it gives 192 and a larger size.
        if (cam.orthographicSize < minZoom || cam.orthographicSize > maxZoom)
        {
            // 破格拡大してみる
            float newPichDist = cam.orthographicSize < minZoom ? pichDist - 8f : pichDist + 8f;
            float ratio = newPichDist / pichDist;

            // 範囲外に出ないように制限する
            cam.orthographicSize /= ratio;

            fixLimitAreaScale();

            pichDist = newPichDist;
        }
        else
        {
            flag[0] = false;
        }

        // 画面端設定
        Vector2 p = cam.transform.position;

        // 縦
        if (p.y > moveArea[0])
        {
            cam.transform.position -= addPos[0];
        }
        else if (p.y < moveArea[2])
        {
            cam.transform.position += addPos[0];
        }
        else
        {
            flag[1] = false;
        }

        // 横
        if (p.x > moveArea[1])
        {
            cam.transform.position -= addPos[1];
        }
        else if (p.x < moveArea[3])
        {
            cam.transform.position += addPos[1];
        }
        else
        {
            flag[2] = false;
        }

        // The flag stays set while the zoom or either axis still needed correcting, so the easing
        // continues on later frames with no touches.
        for (int i = 0; i < flag.Length; i++)
        {
            if (flag[i])
            {
                return;
            }
        }

        needFixArea = false;
    }
}

/*
 * Pinch and drag camera for the field, with selectable zoom and movement limits. Awake appends the
 * inherited maxZoom and moveArea as the last entry of each limit list, applies the entry picked by
 * the saved moveAndZoom index, and hooks myUpdate to gameManager's update event. While
 * gameManager.isShowUI is true, the inherited gesture handling is skipped and only offset is
 * refreshed. tapAddChara sets that flag and clears it 0.1 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class field_cameraDandP : pichAndDragAndTap
{
    [SerializeField]
    private List<float> maxZoomLimit;

    [SerializeField]
    private List<moveList> moveAreaLimit;

    Coroutine corutine;
    WaitForSeconds delay = new WaitForSeconds(0.1f);


    [System.Serializable]
    public struct moveList
    {
        public float[] List;
        public moveList(float[] list)
        {
            this.List = list;
        }
    }

    protected override void Awake()
    {
        maxZoomLimit.Add(maxZoom);

        // Copied into a new array, so the stored limit keeps its own values.
        float[] setMoveArea = new float[4];
        moveArea.CopyTo(setMoveArea, 0);

        moveAreaLimit.Add(new moveList(setMoveArea));

        moveAndMaxZoom(dataManager.instance.saveObj.moveAndZoom);

        gameManager.instance.myUpdate.AddListener(myUpdate);
    }

    public void moveAndMaxZoom(int moveAreaAndMaxZoomLimit)
    {
        // The index picks the matching entry from both lists and must be below their shared
        // length.
        this.setMoveAndMaxZoom(moveAreaLimit[moveAreaAndMaxZoomLimit].List, maxZoomLimit[moveAreaAndMaxZoomLimit]);
    }

    public void tapAddChara(bool isTap)
    {
        gameManager.instance.isShowUI = true;
        if (corutine != null)
        {
            StopCoroutine(corutine);
        }
        // Restarting the coroutine makes the flag clear 0.1 s after the last call.
        corutine = StartCoroutine(changeFlag());
    }


    protected override void myUpdate()
    {
        if (gameManager.instance.isShowUI)
        {            
            if (Input.touchCount == 2)
            {
                var touchZero = Input.GetTouch(0);
                var touchOne = Input.GetTouch(1);

                // With two fingers, offset follows the finger that is not moving; with one, it is
                // set when the touch begins.
                if (touchZero.phase == TouchPhase.Moved || touchOne.phase == TouchPhase.Moved)
                {
                    if (touchZero.phase != TouchPhase.Moved)
                    {
                        offset = cam.ScreenToWorldPoint(touchZero.position);
                    }
                    else
                    {
                        offset = cam.ScreenToWorldPoint(touchOne.position);
                    }
                }
            }
            else if (Input.touchCount == 1)
            {
                var touchOne = Input.GetTouch(0);

                if (touchOne.phase == TouchPhase.Began)
                {
                    offset = cam.ScreenToWorldPoint(touchOne.position);
                }
            }
        }
        else
        {
            base.myUpdate();
        }
    }

    IEnumerator changeFlag()
    {
        yield return delay;
        gameManager.instance.isShowUI = false;
    }
}

/*
 * Keeps one ad controller alive across scenes, spawning a nend icon and wiring it to the AdMob
 * manager once that manager exists. Players at level 1 or below see no icon or banner; the banner
 * is switched on at the next level-up start instead. Full-screen AdMob ads pause game time while
 * open and resume it when closed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using NendUnityPlugin.AD;

public class adsManager : MonoBehaviour
{
    #region...
    [SerializeField] GameObject nendPrefab;

    public static adsManager instance { get; private set; }
    public NendAdIcon nend { get; private set; }

    void Awake()
    {
        if ((instance != null) && (instance != this)) {
            Destroy(gameObject);
        } else {
            instance = this;
        }
        DontDestroyOnLoad(gameObject);

        // The icon prefab is spawned only when no object tagged nendIcon exists; otherwise nend
        // stays unset.
        if (!GameObject.FindWithTag("nendIcon")){
            GameObject obj = Instantiate(nendPrefab, Vector3.zero, Quaternion.identity);
            nend = obj.GetComponent<NendAdIcon>();
        }
    }

    IEnumerator Start()
    {
        // Polls once per frame end until the AdMob manager has registered itself, subscribes once,
        // then ends the coroutine.
        while (true) {
            yield return new WaitForEndOfFrame();

            if (admobManager.instance != null) {
                admobManager.instance.admobEvent.AddListener(admobEvent);

                if (dataManager.instance.saveObj.nowLevel > 1) {
                    nend.Show();
                }
                if (dataManager.instance.saveObj.nowLevel > 1) {
                    admobManager.instance.bannerSetActive(true);
                }
                else if (dataManager.instance.saveObj.nowLevel <= 1) {
                    // Low-level players get the banner later, through levelUpEvent.
                    gameManager.instance.levelUpEvent.AddListener(levelUpEvent);
                }

                yield break;
            }
        }
    }

    public void iconSetActive(bool isShow) {
        // At level 1 or below the icon is left untouched.
        if (dataManager.instance.saveObj.nowLevel <= 1) return;

        if (nend != null) {
            if (isShow) {
                nend.Show();
            }
            else {
                nend.Hide();
            }
        }
    }

    void levelUpEvent(levelUpState type, int completeIndex)
    {
        if (type == levelUpState.start) {
            admobManager.instance.bannerSetActive(true);
        }
    }

    void admobEvent(admob_type type, admob_state state)
    {
        // Video and interstitial starts both pause time; their closes resume it.
        if (type == admob_type.video && state == admob_state.start || type == admob_type.interstitial && state == admob_state.start) {
            gameManager.instance.stopTime(true);
        }
        else if (type == admob_type.video && state == admob_state.closed || type == admob_type.interstitial && state == admob_state.closed) {
            gameManager.instance.stopTime(false);
        }
    }
	#endregion
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public enum admob_type
{
    interstitial,
    banner,
    video,
}

public enum admob_state
{
    notLoaded,
    closed,
    failedToShow,
    loaded,
    failedToLoad,
    include_loadingConstant,
    open,
    start = open,
    reword,
    fail,
    leftApplication,
}

[System.Serializable]
public class AdmobEvent : UnityEvent<admob_type, admob_state> { }

public partial class admobManager : MonoBehaviour
{
    string interstitialUnitId = null;
    public readonly AdmobEvent adEvent = new AdmobEvent();
    private bool isWaitingAdLoad = false;

    void Start()
    {
#if UNITY_ANDROID || UNITY_IOS
#endif
    }
    private void OnDestroy()
    {
    }

    public void LoadShowAds(int time)
    {
        isWaitingAdLoad = !InterstitialLoad();
        StartCoroutine(LazyShow(time));
    }
    public bool InterstitialLoad()
    {
#if UNITY_ANDROID || UNITY_IOS
        return adStatus.SetupInstance().Interstitial(adStatus.adType.Load, interstitialUnitId);
#else
        return false;
#endif
    }
    public void ShowAds(int time)
    {
#if UNITY_ANDROID || UNITY_IOS
        StartCoroutine(LazyShow(time));
#endif
    }
    IEnumerator LazyShow(int time)
    {
        float counter = 0.0f;
        while (isWaitingAdLoad)
        {
            counter += Time.deltaTime;
            if (counter > time)
            {
                Debug.LogError("広告タイムアウト");
                yield break;
            }
            yield return null;
        }
        Debug.Log("広告読み込み完了");
#if UNITY_ANDROID || UNITY_IOS
        adStatus.SetupInstance().Interstitial(adStatus.adType.Show, interstitialUnitId);
#endif
    }

#region 呼び出し確認用

    public void ShowMeTheAds()
    {
#if UNITY_ANDROID || UNITY_IOS
        LoadShowAds(20);
#endif
    }

    public void getStatus()
    {
#if UNITY_ANDROID || UNITY_IOS
        Debug.Log(adEvent);
        Debug.Log(adStatus.SetupInstance());
#endif
    }

#endregion
}

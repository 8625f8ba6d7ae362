/*
 * Opens a URL and counts leaving the app and coming back as success. show arms a flag,
 * OnApplicationPause records the pause, and on resume with both flags set the success callback
 * runs once and both flags clear. Without a network, show only reports noNetwork to fail and opens
 * nothing.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Events;

public class hyoukaApp : MonoBehaviour
{
    public enum failType
    {
        noNetwork
    }

    [Serializable]
    public class failCallBackEvent : UnityEvent<failType>
    {
    }

    [HideInInspector] public UnityAction succsessCallBack;
    public failCallBackEvent failCallBack;

    private bool startAction;
    private bool closeApp;

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // This is set on any pause, even with no pending show, and init clears a leftover
            // value at the next show.
            closeApp = true;
        }
        else
        {
            if (!pauseStatus && startAction && closeApp)
            {
                // This only runs after show has set startAction, and resetting both flags keeps a
                // later pause and resume from calling it again.
                succsessCallBack();
                startAction = false;
                closeApp = false;
            }
        }
    }

    private void init()
    {
        startAction = false;
        closeApp = false;
        succsessCallBack = null;
        failCallBack.RemoveAllListeners();
    }

    public void show(string URL, UnityAction success, UnityAction<failType> fail = null)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (fail != null)
            {
                fail(failType.noNetwork);
            }

            return;
        }

        // init runs only after the network check, so a call that fails that check leaves any
        // earlier pending callbacks in place.
        init();

        succsessCallBack = success;
        if (fail != null)
        {
            failCallBack.AddListener(fail);
        }

        startAction = true;
        Application.OpenURL(URL);
    }
}

/*
 * Loads assets from asset bundles at a fixed URL through AssetBundleManager, using one persistent
 * instance. Initialize sets the source URL and runs the manager's setup once. Every load first
 * waits for that setup, so callers can start loads before or during initialisation. load reports
 * the asset, or null when offline or when no request is created, through an optional callback.
 * load_notWait only starts the request.
 */
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;

public class assetLoader : MonoBehaviour
{
    public delegate void HogeDelegate(string a);

    public static assetLoader instance { get; private set; }
    public static readonly bool isLocalServer = false;
    public static readonly string assetBundleUrl = "http://cdn.example/loadData/AssetBundles";

    /// <summary>
    /// startIint marks initialisation as begun and endIint as finished. Together they let
    /// concurrent loaders share a single initialisation.
    /// </summary>
    private bool startIint;
    private bool endIint;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    private void InitializeSourceURL()
    {
        AssetBundleManager.SetSourceAssetBundleURL(assetBundleUrl);
    }

    public IEnumerator Initialize()
    {
        if (endIint)
        {
            yield break;
        }

        // Set before the first yield, so loaders arriving meanwhile see it and wait on endIint
        // instead of starting a second setup.
        startIint = true;
        InitializeSourceURL();

        var request = AssetBundleManager.Initialize();
        if (request != null)
        {
            yield return StartCoroutine(request);
        }

        endIint = true;
    }

    public IEnumerator load<T>(string bundleName, string targetName, System.Action<T> callBack = null)
        where T : UnityEngine.Object
    {
        // With no network the callback still runs, with null, so callers can always rely on it
        // completing.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (callBack != null)
            {
                callBack.Invoke(null);
            }

            yield break;
        }

        // Only the first caller starts Initialize. Every caller then polls once per frame until
        // setup has finished.
        if (!startIint && endIint == false)
        {
            yield return StartCoroutine(Initialize());
        }
        while (endIint == false)
        {
            yield return null;
        }

        AssetBundleLoadAssetOperation request =
            AssetBundleManager.LoadAssetAsync(bundleName, targetName, typeof(T));

        // No operation was created for this bundle and asset, so the caller gets null instead of
        // waiting.
        if (request == null)
        {
            if (callBack != null)
            {
                callBack.Invoke(null);
            }

            yield break;
        }

        yield return StartCoroutine(request);

        if (callBack != null)
        {
            callBack.Invoke(request.GetAsset<T>());
        }
    }

    public IEnumerator load_notWait<T>(string bundleName, string targetName)
        where T : UnityEngine.Object
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield break;
        }

        if (!startIint && endIint == false)
        {
            yield return StartCoroutine(Initialize());
        }
        while (endIint == false)
        {
            yield return null;
        }

        // The load is only started: nothing waits for it and no asset is returned.
        AssetBundleManager.LoadAssetAsync(bundleName, targetName, typeof(T));
    }
}

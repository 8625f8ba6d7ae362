// Stand-in for Unity's AssetBundleManager (the AssetBundles sample the game builds on) and the CDN it
// downloads from. The URL set with SetSourceAssetBundleURL is never contacted: a local folder stands in for
// the server, AssetBundles/server/<bundle>/<asset>.json in the output (copied from stubs/AssetBundles/server),
// bundle and asset names case-insensitive as Unity's are. Initialize reads the manifest (the list of bundles:
// the server's folders); LoadAssetAsync downloads the bundle once (kept in memory afterwards, as a loaded
// bundle is) and loads the asset. Each step completes a frame later on the game's thread (EngineHost.post),
// whether or not anyone waits on the operation. A download needs the network: while
// Application.internetReachability is NotReachable it fails and the operation ends with no asset.
// An asset of a ScriptableObject type is read from its JSON (Unity's field names, public fields, as
// Resources.Load reads data); a Sprite asset is a blank placeholder named after the asset (missing art).
// Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace AssetBundles
{
    /// <summary>An operation a coroutine can wait on (yield return it, or StartCoroutine it).</summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current { get { return null; } }
        public bool MoveNext() { return !IsDone(); }
        public void Reset() { }
        public abstract bool IsDone();
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        internal bool done;
        public override bool IsDone() { return done; }
    }

    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }

    internal sealed class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        internal bool done;
        internal UnityEngine.Object asset;
        public override bool IsDone() { return done; }
        public override T GetAsset<T>() { return asset as T; }
    }

    public static class AssetBundleManager
    {
        /// <summary>The local folder standing in for the CDN.</summary>
        public static readonly string serverFolder = Path.Combine(AppContext.BaseDirectory, "AssetBundles", "server");

        static string baseDownloadingURL = "";
        static string[] manifest;                                    // the server's bundles, once read
        static readonly Dictionary<string, string> downloaded =     // bundle (lower case) -> its folder
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, UnityEngine.Object> loadedAssets =
            new Dictionary<string, UnityEngine.Object>(StringComparer.OrdinalIgnoreCase);

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            if (absolutePath == null) absolutePath = "";
            if (!absolutePath.EndsWith("/")) absolutePath += "/";
            baseDownloadingURL = absolutePath;
            EngineHost.log("AssetBundles: source " + baseDownloadingURL + " (not contacted: served from " + serverFolder + ")");
        }

        /// <summary>Downloads the manifest (the list of bundles the server has).</summary>
        public static AssetBundleLoadManifestOperation Initialize()
        {
            var op = new AssetBundleLoadManifestOperation();
            EngineHost.post(() =>
            {
                op.done = true;
                if (!reachable("the manifest")) return;
                if (!Directory.Exists(serverFolder))
                {
                    EngineHost.log("AssetBundles: error: no manifest at " + baseDownloadingURL + " (" + serverFolder + " is missing)");
                    return;
                }
                manifest = Directory.GetDirectories(serverFolder).Select(d => Path.GetFileName(d).ToLowerInvariant())
                    .OrderBy(n => n, StringComparer.Ordinal).ToArray();
                EngineHost.log("AssetBundles: manifest loaded: " + string.Join(", ", manifest));
            });
            return op;
        }

        /// <summary>Loads an asset of a bundle (downloading the bundle first if needed).</summary>
        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            var op = new AssetBundleLoadAssetOperationFull();
            EngineHost.post(() =>
            {
                op.done = true;
                op.asset = load(assetBundleName, assetName, type);
            });
            return op;
        }

        static bool reachable(string what)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable) return true;
            EngineHost.log("AssetBundles: error: cannot download " + what + " from " + baseDownloadingURL + ": no network");
            return false;
        }

        static UnityEngine.Object load(string bundleName, string assetName, Type type)
        {
            string bundle = (bundleName ?? "").ToLowerInvariant();
            if (!downloaded.TryGetValue(bundle, out string folder))
            {
                if (manifest == null)
                {
                    EngineHost.log("AssetBundles: error: bundle " + bundle + " requested before the manifest was loaded (Initialize)");
                    return null;
                }
                if (!manifest.Contains(bundle))
                {
                    EngineHost.log("AssetBundles: error: the manifest has no bundle " + bundle);
                    return null;
                }
                if (!reachable("bundle " + bundle)) return null;
                folder = Directory.GetDirectories(serverFolder).FirstOrDefault(d => string.Equals(Path.GetFileName(d), bundle, StringComparison.OrdinalIgnoreCase));
                if (folder == null)
                {
                    EngineHost.log("AssetBundles: error: bundle " + bundle + " is gone from " + baseDownloadingURL);
                    return null;
                }
                downloaded[bundle] = folder;
                EngineHost.log("AssetBundles: bundle " + bundle + " downloaded from " + baseDownloadingURL + bundle);
            }

            string key = bundle + "/" + assetName + ":" + type.FullName;
            if (loadedAssets.TryGetValue(key, out UnityEngine.Object cached) && cached != null) return cached;

            string file = Directory.GetFiles(folder, "*.json").FirstOrDefault(f =>
                string.Equals(Path.GetFileNameWithoutExtension(f), assetName, StringComparison.OrdinalIgnoreCase));
            if (file == null)
            {
                EngineHost.log("AssetBundles: error: bundle " + bundle + " has no asset " + assetName);
                return null;
            }
            string name = Path.GetFileNameWithoutExtension(file);

            UnityEngine.Object asset;
            if (type.IsAssignableFrom(typeof(Sprite)))
                asset = new Sprite { name = name };
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                try { asset = Resources.readAsset(file, type, name); }
                catch (Exception e) when (e is System.Text.Json.JsonException || e is NotSupportedException || e is InvalidOperationException)
                {
                    EngineHost.log("AssetBundles: error: asset " + bundle + "/" + name + " is not a " + type.Name + ": " + e.Message);
                    return null;
                }
            }
            else
            {
                EngineHost.log("AssetBundles: error: asset " + bundle + "/" + name + " cannot be loaded as " + type.Name);
                return null;
            }
            loadedAssets[key] = asset;
            EngineHost.log("AssetBundles: loaded " + bundle + "/" + name + " (" + type.Name + ")");
            return asset;
        }
    }
}

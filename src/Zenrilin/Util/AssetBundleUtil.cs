/*
 * Keeps a static cache of downloaded asset bundles keyed by a name plus a platform suffix. The
 * download coroutines fetch a bundle through Unity's versioned cache and store it only when there
 * is no error and the key is not yet cached. GetAssetBundle reads that cache, and
 * UnLoadAssetBundle unloads and removes an entry. Every method builds its key through
 * MakeBundleKey, so download, fetch and unload must be given the same key and platform to reach
 * the same entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrilin.Util {

    public class AssetBundleUtil {
        public AssetBundleUtil () {
        }

        // 고정이라 만들어둔거..
        public static AssetBundle backgroundBundle;
        public static AssetBundle cardBundle;
        /// <summary>
        /// The first bundle stored for a key stays; later downloads for the same key are not added.
        /// </summary>
        private static Dictionary<string, AssetBundle> AssetBundles = new Dictionary<string, AssetBundle> ();

        public static AssetBundle GetAssetBundle (string key, RuntimePlatform platform) {
            string bundleKey = MakeBundleKey (key, platform);
            AssetBundle bundle;
            if (AssetBundles.TryGetValue (bundleKey, out bundle)) {
                return AssetBundles[bundleKey];
            }
            return null;
        }

        public static IEnumerator DownloadAssetBundle (string url, string key, int version, RuntimePlatform platform, UILabel label) {
            String bundleKey = MakeBundleKey (key, platform);
            string bundleUrl = url + "/" + bundleKey;
            Debug.Log (bundleUrl);
            Debug.Log (bundleKey);
            // This overload also appends the URL, and on an exception the stack trace, to the
            // label, so the label must not be null.
            label.text += "\n" + bundleUrl;
            // With the same URL and version, Unity serves the bundle from its local cache instead
            // of downloading again.
            WWW www = WWW.LoadFromCacheOrDownload (bundleUrl, version);
            // Yields once per frame until the request finishes, so this only works when run as a
            // coroutine.
            while (!www.isDone) {
                yield return null;
            }
            try {
                AssetBundle bundle;
                // For key "cards" on Android the URL is url + "/cards.android" and the cache key
                // is "cards.android".
                if (string.IsNullOrEmpty (www.error) && www.assetBundle != null && !AssetBundles.TryGetValue (bundleKey, out bundle)) {
                    AssetBundles.Add (bundleKey, www.assetBundle);
                }
            } catch (Exception e) {
                label.text += "\n" + e.StackTrace.ToString ();
            }
        }

        public static IEnumerator DownloadAssetBundle (string url, string key, int version, RuntimePlatform platform) {
            String bundleKey = MakeBundleKey (key, platform);
            string bundleUrl = url + "/" + bundleKey;
            Debug.Log (bundleUrl);
            Debug.Log (bundleKey);
            WWW www = WWW.LoadFromCacheOrDownload (bundleUrl, version);
            while (!www.isDone) {
                yield return null;
            }

            AssetBundle bundle;
            if (string.IsNullOrEmpty (www.error) && www.assetBundle != null && !AssetBundles.TryGetValue (bundleKey, out bundle)) {
                AssetBundles.Add (bundleKey, www.assetBundle);
            }
            bundle = GetAssetBundle (bundleKey, Application.platform);
        }

        public static void UnLoadAssetBundle (string key, RuntimePlatform platform) {
            String bundleKey = MakeBundleKey (key, platform);
            AssetBundle bundle;
            AssetBundles.TryGetValue (bundleKey, out bundle);
            // A missing key leaves the bundle null, making this a no-op; Unload(false) keeps
            // objects already loaded from the bundle.
            if (bundle != null) {
                bundle.Unload (false);
                AssetBundles.Remove (bundleKey);
            }
        }

        private static string MakeBundleKey (string key, RuntimePlatform platform) {
                String bundleKey = key;

                // Any other platform, such as the editor, gets no suffix and uses the key
                // unchanged.
                if (platform == RuntimePlatform.Android) {
                    bundleKey += ".android";
                } else if (platform == RuntimePlatform.IPhonePlayer) {
                    bundleKey += ".iphone";
                }
            return bundleKey;
        }
    }
}

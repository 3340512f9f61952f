using System.Collections;
using System.Collections.Generic;
using Core;
using UnityEngine;

namespace Asset
{
    /// <summary>
    /// Downloads the asset bundles of a player's group when a trigger (registration, login, the
    /// first scenario...) asks for them, and hands out assets by bundle and name. No bundles are
    /// served here: every asset ships in Resources, so a trigger has nothing to download and an
    /// asset loads by its Resources name.
    /// </summary>
    public class AssetBundleManager : Singleton<AssetBundleManager>
    {
        /// <summary>
        /// The A/B group of the player, as the server gave it at connect; it picks the bundle set.
        /// </summary>
        private int groupId;

        private bool isInited;

        private readonly HashSet<AssetBundleDownloadTriggerType> loadedTriggers = new HashSet<AssetBundleDownloadTriggerType>();

        /// <summary>
        /// Must run before LoadBundlesByTrigger. Calling it again with another group forgets which
        /// triggers were loaded.
        /// </summary>
        public void Init(int groupId)
        {
            if (isInited && this.groupId != groupId)
            {
                loadedTriggers.Clear();
            }

            this.groupId = groupId;
            isInited = true;
        }

        /// <summary>
        /// Loads the bundles bound to the trigger (`parameter` narrows them, e.g. to a girl). With
        /// no bundles served it only records the trigger; it ends on the next frame, so a caller
        /// that waits for it goes on the way it would after a download.
        /// </summary>
        public IEnumerator LoadBundlesByTrigger(AssetBundleDownloadTriggerType trigger, string parameter)
        {
            if (!isInited)
            {
                Debug.LogErrorFormat("AssetBundleManager: bundles for {0} are requested before Init", trigger);
            }

            if (loadedTriggers.Add(trigger))
            {
                Debug.LogFormat("AssetBundleManager: no bundles to download for {0} {1} (group {2})", trigger, parameter, groupId);
            }

            yield return null;
        }

        /// <summary>
        /// The asset `assetName` of the bundle `bundleName`, loaded by its Resources name (the name
        /// without its extension); null when there is none, as Resources.Load gives.
        /// </summary>
        public T getAssetByBundleName<T>(string bundleName, string assetName) where T : Object
        {
            if (string.IsNullOrEmpty(assetName))
            {
                return null;
            }

            string resourceName = System.IO.Path.GetFileNameWithoutExtension(assetName);
            T asset = Resources.Load<T>(resourceName);
            if (asset == null)
            {
                Debug.LogErrorFormat("AssetBundleManager: asset {0} of bundle {1} is not found", assetName, bundleName);
            }

            return asset;
        }
    }
}

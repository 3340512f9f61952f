/*
 * Builds Id-keyed lookup tables of resource records from a ResourceDatabase loaded from Resources,
 * then overlays a second database that is reached through one of those records. Init sets
 * everything up in order: it loads the built-in tables, resolves and merges the downloaded
 * database, then resolves the emotion database. Entries for girls (icon, match sprite, emotions,
 * gifts, photos, prefabs), items, gems, events and promos all share one base table, while sounds
 * and visual effects each have their own. GetResource chooses a table from its type argument and
 * falls back to a fixed entry when an Id is missing.
 */
using Animations;
using Core;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Data
{
    /// <summary>
    /// All tables are filled only by Init; before it runs every map is null, and GetResource throws
    /// on its first ContainsKey.
    /// </summary>
    public class ResourceManager : Singleton<ResourceManager>
    {
        #region Variables

        /// <summary>
        /// Loaded by the asset name "ResourceDatabase", since nameof yields the class name as a
        /// string.
        /// </summary>
        private ResourceDatabase resourceDatabase;

        /// <summary>
        /// Stays null when the "main_resource_database" record's asset fails to load, and
        /// UpdateResources then leaves the built-in tables unchanged.
        /// </summary>
        private ResourceDatabase downloadedResourceDatabase;

        /// <summary>
        /// One map holds records from seven sources, so an Id used by both a gift and an item in
        /// built-in data makes Add throw.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, BaseResourceData> baseResources;

        private System.Collections.Generic.Dictionary<string, SoundResourceData> soundResources;

        private System.Collections.Generic.Dictionary<string, VisualEffectResourceData> visualEffectResources;

        /// <summary>
        /// Cached once in Init; GetEmotionDatabase returns null until then.
        /// </summary>
        private EmotionsDatabase emotionDatabase;


        #endregion

        #region Methods

        #region General

        /// <summary>
        /// If "emotion_database" is missing and the fallback record loads an asset of another type,
        /// the explicit cast to EmotionsDatabase throws. The same applies to the cast to
        /// ResourceDatabase.
        /// </summary>
        public void Init()
        {
            // Resources.Load returns null when no asset has this name, and LoadResources then
            // throws on its first member access.
            resourceDatabase = Resources.Load<ResourceDatabase>(nameof(ResourceDatabase));

            // The built-in tables must be loaded first, because the downloaded database is itself
            // found through the "main_resource_database" entry.
            LoadResources();
            // This throws if the entry and the "quest_secret_reward" fallback are both missing. If
            // the bundle load returns null, UpdateResources skips the override.
            downloadedResourceDatabase = (ResourceDatabase) GetResource<BaseResourceData>("main_resource_database").GetResource();
            // Downloaded entries replace built-in entries that share the same Id.
            UpdateResources();
            // The emotion database is read after the downloaded overrides are applied, so a
            // downloaded entry replaces the built-in one.
            emotionDatabase = (EmotionsDatabase)GetResource<BaseResourceData>("emotion_database").GetResource();
 
        }


        /// <summary>
        /// Returns the cached reference without loading anything.
        /// </summary>
        public EmotionsDatabase GetEmotionDatabase()
        {
            return emotionDatabase;
        }
        
        /// <summary>
        /// The type tests use exact equality, so only the three listed classes match a map. For
        /// GetResource&lt;SoundResourceData&gt;("x") with "x" absent, the sound map is searched
        /// again for "quest_secret_reward". If that record exists it is returned; otherwise null is
        /// returned. For any other subclass as T, no map matches, the fallback call also finds
        /// nothing, and the result is null with two errors logged.
        /// </summary>
        public T GetResource<T>(string resourceId) where T : BaseResourceData
        {
            BaseResourceData res = null;

            // ContainsKey throws if that map was never created, which happens when the database
            // list for it was null.
            if (typeof(T) == typeof(BaseResourceData) && baseResources.ContainsKey(resourceId))
            {
                res = baseResources[resourceId];
            }

            if (typeof(T) == typeof(SoundResourceData) && soundResources.ContainsKey(resourceId))
            {
                res = soundResources[resourceId];
            }

            if (typeof(T) == typeof(VisualEffectResourceData) && visualEffectResources.ContainsKey(resourceId))
            {
                res = visualEffectResources[resourceId];
            }

            // A missing Id falls back to the "quest_secret_reward" entry, looked up for the same
            // T, and logs an error.
            if (res == null)
            {
                // This guard stops endless recursion when the fallback entry is missing too; in
                // that case the method returns null.
                if (resourceId != "quest_secret_reward")
                    res = GetResource<T>("quest_secret_reward");
                // The error is logged even when the fallback succeeds, so a found fallback still
                // reports the Id that was asked for.
                Debug.LogErrorFormat("Resource with id {0} does not found!", resourceId);
            }

            // The cast succeeds because res was taken from the map for T.
            return (T)res;
        }

        #endregion

        #region Load

        /// <summary>
        /// Built-in records are inserted with Add, so a repeated Id within one map throws
        /// ArgumentException and stops loading partway. For example, a promo that reuses a gem's Id
        /// throws at the promo and leaves the sound and effect maps unbuilt.
        /// </summary>
        private void LoadResources()
        {
            if (resourceDatabase.BaseResources != null)
            {
                // The base map is only created here. If BaseResources is null, the later Girls,
                // Items, Gems, Events and Promos adds throw on a null map.
                baseResources = new System.Collections.Generic.Dictionary<string, BaseResourceData>();

                foreach (var item in resourceDatabase.BaseResources)
                {
                    // An item with a null Id makes Add throw.
                    baseResources.Add(item.Id, item);
                }
            }

            // Each girl adds up to two single records and four lists to the base map. A null Icon
            // or MatchSprite is skipped, but a null element inside a list throws when its Id is
            // read.
            if (resourceDatabase.Girls != null)
            {
                foreach (var item in resourceDatabase.Girls)
                {
                    if (item.Icon != null)
                        baseResources.Add(item.Icon.Id, item.Icon);

                    if (item.MatchSprite != null)
                        baseResources.Add(item.MatchSprite.Id, item.MatchSprite);

                    if (item.Emotions != null)
                    {
                        foreach (var emotionItem in item.Emotions)
                        {
                            baseResources.Add(emotionItem.Id, emotionItem);
                        }
                    }

                    if (item.Gifts != null)
                    {
                        foreach (var giftItem in item.Gifts)
                        {
                            baseResources.Add(giftItem.Id, giftItem);
                        }
                    }

                    if (item.Photos != null)
                    {
                        foreach (var photoItem in item.Photos)
                        {
                            baseResources.Add(photoItem.Id, photoItem);
                        }
                    }

                    if (item.Prefabs != null)
                    {
                        foreach (var prefabItem in item.Prefabs)
                        {
                            baseResources.Add(prefabItem.Id, prefabItem);
                        }
                    }
                }
            }

            if (resourceDatabase.Items != null)
            {
                foreach (var item in resourceDatabase.Items)
                {
                    baseResources.Add(item.Id, item);
                }
            }

            if (resourceDatabase.Gems != null)
            {
                foreach (var item in resourceDatabase.Gems)
                {
                    baseResources.Add(item.Id, item);
                }
            }
            
            if (resourceDatabase.Events != null)
            {
                foreach (var item in resourceDatabase.Events)
                {
                    baseResources.Add(item.Id, item);
                }
            }

            if (resourceDatabase.Promos != null)
            {
                foreach (var item in resourceDatabase.Promos)
                {
                    baseResources.Add(item.Id, item);
                }
            }

            // The map is created even for an empty list, so GetResource<SoundResourceData> then
            // falls back instead of throwing.
            if (resourceDatabase.Sounds != null)
            {
                soundResources = new System.Collections.Generic.Dictionary<string, SoundResourceData>();

                foreach (var item in resourceDatabase.Sounds)
                {
                    soundResources.Add(item.Id, item);
                }
            }

            // As with sounds, an empty list still yields an empty map that lookups can use.
            if (resourceDatabase.VisualEffects != null)
            {
                visualEffectResources = new System.Collections.Generic.Dictionary<string, VisualEffectResourceData>();

                foreach (var item in resourceDatabase.VisualEffects)
                {
                    visualEffectResources.Add(item.Id, item);
                }
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Downloaded records are applied after the built-in ones, so for an Id present in both,
        /// the downloaded record wins. Because girl parts, items, gems, events and promos share one
        /// map, a downloaded photo whose Id matches a built-in item replaces that item.
        /// </summary>
        private void UpdateResources()
        {
            // A missing downloaded database leaves the built-in maps as they are.
            if (downloadedResourceDatabase == null)
                return;

            // This needs baseResources to exist, which requires a non-null built-in BaseResources
            // list.
            if (downloadedResourceDatabase.BaseResources != null)
            {
                foreach (var item in downloadedResourceDatabase.BaseResources)
                {
                    // Overwriting instead of calling Add means a duplicate Id in the download
                    // replaces the entry instead of throwing.
                    if (baseResources.ContainsKey(item.Id))
                        baseResources[item.Id] = item;
                    else
                        baseResources.Add(item.Id, item);
                }
            }

            // Girl parts are merged one record at a time, so a downloaded girl can replace only
            // her icon while built-in emotions and gifts stay in place.
            if (downloadedResourceDatabase.Girls != null)
            {
                foreach (var item in downloadedResourceDatabase.Girls)
                {
                    if (item.Icon != null)
                    {
                        if (baseResources.ContainsKey(item.Icon.Id))
                            baseResources[item.Icon.Id] = item.Icon;
                        else
                            baseResources.Add(item.Icon.Id, item.Icon);
                    }

                    if (item.MatchSprite != null)
                    {
                        if (baseResources.ContainsKey(item.MatchSprite.Id))
                            baseResources[item.MatchSprite.Id] = item.MatchSprite;
                        else
                            baseResources.Add(item.MatchSprite.Id, item.MatchSprite);
                    }

                    if (item.Emotions != null)
                    {
                        foreach (var emotionItem in item.Emotions)
                        {
                            if (baseResources.ContainsKey(emotionItem.Id))
                                baseResources[emotionItem.Id] = emotionItem;
                            else
                                baseResources.Add(emotionItem.Id, emotionItem);
                        }
                    }

                    if (item.Gifts != null)
                    {
                        foreach (var giftItem in item.Gifts)
                        {
                            if (baseResources.ContainsKey(giftItem.Id))
                                baseResources[giftItem.Id] = giftItem;
                            else
                                baseResources.Add(giftItem.Id, giftItem);
                        }
                    }

                    if (item.Photos != null)
                    {
                        foreach (var photoItem in item.Photos)
                        {
                            if (baseResources.ContainsKey(photoItem.Id))
                                baseResources[photoItem.Id] = photoItem;
                            else
                                baseResources.Add(photoItem.Id, photoItem);
                        }
                    }

                    if (item.Prefabs != null)
                    {
                        foreach (var prefabItem in item.Prefabs)
                        {
                            if (baseResources.ContainsKey(prefabItem.Id))
                                baseResources[prefabItem.Id] = prefabItem;
                            else
                                baseResources.Add(prefabItem.Id, prefabItem);
                        }
                    }
                }
            }

            // The lists are merged in a fixed order: base, girls, items, gems, events, promos. If
            // the download holds the same Id in two of them, the one merged later replaces the
            // earlier one, for example a promo replacing a gem.
            if (downloadedResourceDatabase.Items != null)
            {
                foreach (var item in downloadedResourceDatabase.Items)
                {
                    if (baseResources.ContainsKey(item.Id))
                        baseResources[item.Id] = item;
                    else
                        baseResources.Add(item.Id, item);
                }
            }

            if (downloadedResourceDatabase.Gems != null)
            {
                foreach (var item in downloadedResourceDatabase.Gems)
                {
                    if (baseResources.ContainsKey(item.Id))
                        baseResources[item.Id] = item;
                    else
                        baseResources.Add(item.Id, item);
                }
            }

            if (downloadedResourceDatabase.Events != null)
            {
                foreach (var item in downloadedResourceDatabase.Events)
                {
                    if (baseResources.ContainsKey(item.Id))
                        baseResources[item.Id] = item;
                    else
                        baseResources.Add(item.Id, item);
                }
            }

            if (downloadedResourceDatabase.Promos != null)
            {
                foreach (var item in downloadedResourceDatabase.Promos)
                {
                    if (baseResources.ContainsKey(item.Id))
                        baseResources[item.Id] = item;
                    else
                        baseResources.Add(item.Id, item);
                }
            }

            if (downloadedResourceDatabase.Sounds != null)
            {
                // soundResources is null if the built-in database had no Sounds list, and this
                // loop would then throw.
                foreach (var item in downloadedResourceDatabase.Sounds)
                {
                    if (soundResources.ContainsKey(item.Id))
                        soundResources[item.Id] = item;
                    else
                        soundResources.Add(item.Id, item);
                }
            }

            if (downloadedResourceDatabase.VisualEffects != null)
            {
                // Like sounds, this needs the map built from the built-in VisualEffects list.
                foreach (var item in downloadedResourceDatabase.VisualEffects)
                {
                    if (visualEffectResources.ContainsKey(item.Id))
                        visualEffectResources[item.Id] = item;
                    else
                        visualEffectResources.Add(item.Id, item);
                }
            }
        }

        #endregion

        #endregion
    }


}

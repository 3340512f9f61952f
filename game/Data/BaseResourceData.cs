/*
 * Serializable records that name an asset by Id, Path, Bundle and Type, and load it on demand.
 * GetResource picks the Unity asset type from Type. It then reads the asset from a named asset
 * bundle through AssetBundleManager when Bundle is set, or from Resources by Path otherwise. The
 * sound and visual-effect subclasses add playback and timing settings, plus a Copy that builds a
 * new instance with the same field values.
 */
using Animations;
using Asset;
using Core;
using System;
using UnityEngine;
using System.Linq;
namespace Data
{

    [Serializable]
    public class BaseResourceData
    {
        /// <summary>
        /// Never serialized, so every instance starts as true and the bundle path is tried whenever
        /// Bundle is non-empty.
        /// </summary>
        [NonSerialized] private bool isBundle = true;
        /// <summary>
        /// Id is the key ResourceManager stores the record under, so in built-in data it must be
        /// unique within the map the record lands in.
        /// </summary>
        public string Id;
        /// <summary>
        /// Resources.Load receives the whole Path, but the bundle branch passes only the text after
        /// the last backslash as the asset name.
        /// </summary>
        public string Path;
        public string Bundle;
        public ResourceType Type;

      

        /// <summary>
        /// Each case calls the same two loaders, differing only in the type argument. In the bundle
        /// branch, a Path of "Sounds\Click" is split on '\' and "Click" is looked up in the bundle.
        /// A Path with no backslash is passed as it is. The result is returned as object, so
        /// callers must cast it to the type matching Type.
        /// </summary>
        public object GetResource()
        {
            switch (Type)
            {
                case ResourceType.EmotionDatabase:
                    if(isBundle && !string.IsNullOrEmpty(Bundle))
                        return AssetBundleManager.Instance.getAssetByBundleName<EmotionsDatabase>(Bundle, Path.Split('\\').Last());
                    else
                        return Resources.Load<EmotionsDatabase>(Path);
                case ResourceType.ResourceDatabase:
                    if(isBundle && !String.IsNullOrEmpty(Bundle))
                        return AssetBundleManager.Instance.getAssetByBundleName<ResourceDatabase>(Bundle, Path.Split('\\').Last());
                    else
                        return Resources.Load<ResourceDatabase>(Path);
                case ResourceType.Gameobject:
                    if(isBundle && !String.IsNullOrEmpty(Bundle))
                        return AssetBundleManager.Instance.getAssetByBundleName<GameObject>(Bundle, Path.Split('\\').Last());
                    else
                        return Resources.Load<GameObject>(Path);
                case ResourceType.Sound:
                    if(isBundle && !String.IsNullOrEmpty(Bundle))
                        return AssetBundleManager.Instance.getAssetByBundleName<AudioClip>(Bundle, Path.Split('\\').Last());
                    else
                        return Resources.Load<AudioClip>(Path);
                case ResourceType.Sprite:
                    if(isBundle && !String.IsNullOrEmpty(Bundle))
                        return AssetBundleManager.Instance.getAssetByBundleName<Sprite>(Bundle, Path.Split('\\').Last());
                    else
                        return Resources.Load<Sprite>(Path);
                case ResourceType.Text:
                    if(isBundle && !String.IsNullOrEmpty(Bundle))
                        return AssetBundleManager.Instance.getAssetByBundleName<TextAsset>(Bundle, Path.Split('\\').Last());
                    else
                        return Resources.Load<TextAsset>(Path);
                case ResourceType.Material:
                    if(isBundle && !string.IsNullOrEmpty(Bundle))
                        return AssetBundleManager.Instance.getAssetByBundleName<Material>(Bundle, Path.Split('\\').Last());
                    else
                        return Resources.Load<Material>(Path);
                // A Type value with no case here loads nothing and returns null, whether or not
                // Bundle is set.
                default:
                    return null;
            }
        }
    }

    [Serializable]
    public class SoundResourceData : BaseResourceData
    {
        public float Volume;
        public float Duration;
        public SoundType SoundType;
        public SoundPlaymode PlayMode;
        public float Offset;
        public float FadeTime;
        public Vector3 Position;

        /// <summary>
        /// Every serialized field, the inherited ones included, is set on the new object. Position
        /// is a struct, so the copy holds its own value.
        /// </summary>
        public SoundResourceData Copy()
        {
            return new SoundResourceData()
            {
                Id = Id,
                Path = Path,
                Type = Type,
                Bundle = Bundle,
                Duration = Duration,
                Volume = Volume,
                SoundType = SoundType,
                Offset = Offset,
                FadeTime = FadeTime,
                PlayMode = PlayMode,
                Position = Position
            };
        }
    }

    [Serializable]
    public class VisualEffectResourceData : BaseResourceData
    {
        public float Duration;

        

        /// <summary>
        /// The copy gets the four inherited fields and Duration; its isBundle starts as true like
        /// any new instance.
        /// </summary>
        public VisualEffectResourceData Copy()
        {
            return new VisualEffectResourceData
            {
                Id = Id,
                Path = Path,
                Bundle = Bundle,
                Type = Type,
                Duration = Duration
            };
        }
    }
}

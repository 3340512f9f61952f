/*
 * ScriptableObject asset, creatable from the Unity Assets menu, that holds resource lists grouped
 * by category. The Header attributes only label the groups in the Inspector.
 */
using Animations;
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
    [CreateAssetMenu]
    public class ResourceDatabase : ScriptableObject
    {
        [Header("Base Items")]
        public List<BaseResourceData> BaseResources;

        [Header("Sounds")]
        public List<SoundResourceData> Sounds;

        [Header("Visual Effects")]
        public List<VisualEffectResourceData> VisualEffects;

        /// <summary>
        /// Each girl entry bundles her own icon, match sprite and resource lists, unlike the flat
        /// BaseResourceData groups.
        /// </summary>
        [Header("Girls")]
        public List<GirlResourceData> Girls;

        [Header("Items")]
        public List<BaseResourceData> Items;

        [Header("Gems")]
        public List<BaseResourceData> Gems;
        
        [Header("Promos")]
        public List<BaseResourceData> Promos;
        
        [Header("Events")]
        public List<BaseResourceData> Events;


    }
}

/*
 * Holds an inspector-edited list of speech-bubble placements, one per girl, and looks one up by
 * girl id.
 */
using System.Collections.Generic;
using System.Linq;
using Tutorial;
using UnityEngine;

namespace UI
{

    [System.Serializable]
    public class GirlImagesSettings
    {
        [SerializeField] private List<GirlImageSettings> settings;
        
        [System.Serializable]
        public class GirlImageSettings
        {
            [SerializeField] public int girlId;
            [SerializeField] public Vector2 bubblePosition; 
            [SerializeField] public bool isLeft;
        }
    
        /// <summary>
        /// Returns the first entry whose girlId matches, or null when none does; with duplicate ids
        /// the earlier list entry wins.
        /// </summary>
        public GirlImageSettings getByGirlId(int girlId)
        {
            return settings.FirstOrDefault((item) => {
                return item.girlId == girlId;
                });
        }
        
    }

}

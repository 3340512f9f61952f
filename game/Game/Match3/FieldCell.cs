/*
 * Holds one match-3 field cell's flags, the gem it carries and a table of other FieldCell
 * references keyed by GemLocation, and maps its GemState onto three sprite renderers. Init must
 * run before SubCells is read, because it creates the table. SetState then swaps between the base
 * and active sprites and tints the base sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Match3
{
    public class FieldCell : MonoBehaviour
    {
        public Vector2 Size;
        
        public GemState CurrentState;
        public GemElement CurrentGem;
        public Dictionary<GemLocation, FieldCell> SubCells;
        
        public bool Checked;
        public bool IsComplimentActive;
        public bool IsRanbowGemCanSpawn;
        public bool CanSpawnPowerUps;
        
        public Vector3 Position;
        
        [SerializeField] private SpriteRenderer sprite;
        [SerializeField] private SpriteRenderer activeSprite;
        [SerializeField] private SpriteRenderer complimentSprite;
        
        public void Init()
        {
            Checked = false;
            
            CurrentState = GemState.None;
            
            SubCells = new Dictionary<GemLocation, FieldCell>();

            // Every GemLocation value gets a key holding null, so indexing SubCells by any
            // location after Init never throws and callers can assign cells by key instead of
            // adding them. The dictionary is created fresh first, which keeps a second Init from
            // throwing on duplicate keys.
            foreach (var location in Enum.GetValues(typeof(GemLocation)))
            {
                SubCells.Add((GemLocation)location, null);
            }
            
            activeSprite.gameObject.SetActive(false);
            // Going through SetComplimentState also clears IsComplimentActive, so the flag matches
            // the hidden sprite.
            SetComplimentState(false);
            complimentSprite.gameObject.SetActive(false);
        }

        public void SetComplimentState(bool active)
        {
            IsComplimentActive = active;
            complimentSprite.gameObject.SetActive(active);
        }
        
        /// <summary>
        /// A state outside the four cases below only updates CurrentState and leaves the sprites as
        /// they were.
        /// </summary>
        public void SetState(GemState state)
        {
            CurrentState = state;
            
            switch (state)
            {
                case GemState.None:
                    sprite.color = Color.white;
                    activeSprite.gameObject.SetActive(false);
                    sprite.gameObject.SetActive(true);
                    break;
                case GemState.Untouchable:
                    sprite.color = Color.gray;
                    activeSprite.gameObject.SetActive(false);
                    sprite.gameObject.SetActive(true);
                    break;
                case GemState.Touchable:
                    sprite.color = Color.white;
                    activeSprite.gameObject.SetActive(false);
                    sprite.gameObject.SetActive(true);
                    break;
                // Touched is the only state that hides the base sprite and shows the active one.
                // Untouchable differs from None and Touchable only by its gray tint.
                case GemState.Touched:
                    sprite.color = Color.white;
                    activeSprite.gameObject.SetActive(true);
                    sprite.gameObject.SetActive(false);
                    break;
            }
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using Core;
using Data;
using UnityEngine;

namespace VFX
{
    /// <summary>
    /// Spawns the visual effects listed in the resource database (VisualEffects) and keeps the
    /// live ones, so they can be removed by resource id or by uid. An effect with a Duration
    /// removes itself after it; one with none stays until it is removed.
    /// </summary>
    public class VisualEffectManager : Singleton<VisualEffectManager>
    {
        private readonly List<VisualEffect> effects = new List<VisualEffect>();

        private int uidCount;

        /// <summary>
        /// Removes every live effect; spawning works before Init as well.
        /// </summary>
        public void Init()
        {
            foreach (VisualEffect effect in effects.ToArray())
            {
                RemoveEffect(effect);
            }
            effects.Clear();
        }

        /// <summary>
        /// Spawns the effect `resId` at the world `position`, tinted with `color`. Never null: an
        /// id with no prefab gives an empty effect object, so the caller can still place it.
        /// </summary>
        public VisualEffect SpawnFX(string resId, Vector3 position, Color color)
        {
            VisualEffectResourceData resource = ResourceManager.Instance.GetResource<VisualEffectResourceData>(resId);
            GameObject prefab = resource != null ? resource.GetResource() as GameObject : null;

            GameObject effectObject;
            if (prefab != null)
            {
                effectObject = Instantiate(prefab, transform, false);
            }
            else
            {
                Debug.LogErrorFormat("Can't find visual effect prefab with id = {0}", resId);
                effectObject = new GameObject(resId);
                effectObject.transform.SetParent(transform, false);
            }
            effectObject.transform.position = position;

            VisualEffect effect = effectObject.GetComponent<VisualEffect>();
            if (effect == null)
            {
                effect = effectObject.AddComponent<VisualEffect>();
            }
            effect.Init(++uidCount, resId, color);
            effects.Add(effect);

            if (resource != null && resource.Duration > 0f)
            {
                StartCoroutine(RemoveAfter(effect, resource.Duration));
            }

            return effect;
        }

        /// <summary>
        /// Removes every live effect spawned from `resId`.
        /// </summary>
        public void RemoveEffectByResId(string resId)
        {
            foreach (VisualEffect effect in effects.ToArray())
            {
                if (effect == null || effect.ResId == resId)
                {
                    RemoveEffect(effect);
                }
            }
        }

        public void RemoveEffectByUid(int uid)
        {
            foreach (VisualEffect effect in effects.ToArray())
            {
                if (effect == null || effect.Uid == uid)
                {
                    RemoveEffect(effect);
                }
            }
        }

        private IEnumerator RemoveAfter(VisualEffect effect, float duration)
        {
            yield return new WaitForSeconds(duration);
            RemoveEffect(effect);
        }

        /// <summary>
        /// Also drops an effect that was destroyed elsewhere (Unity's null).
        /// </summary>
        private void RemoveEffect(VisualEffect effect)
        {
            effects.Remove(effect);
            if (effect != null)
            {
                Destroy(effect.gameObject);
            }
        }
    }
}

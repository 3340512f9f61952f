/*
 * Plays sounds by resource id through a pool of SFX audio sources plus one music source and one
 * ambient source, all created as children of this object by Init. Each public play call is ignored
 * until Init has run. It looks the id up in ResourceManager as a SoundResourceData and hands it to
 * the private PlaySound, which picks the source from the resource's SoundType. SFX use a free
 * pooled source, or take over the pooled source that started earliest when none is free. Music and
 * ambient always go to their single source. Mute sets every source's mute flag and stores the
 * choice in StaticData.
 */
using Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sound
{
    public class SoundManager : Core.Singleton<SoundManager>
    {
        /// <summary>
        /// Size of the SFX pool built by Init. It must be at least one: when no source is free,
        /// GetFreeSoundSource calls Min over the pool, and Min throws on an empty list.
        /// </summary>
        public int SoundSourcesCount = 20;

        public SoundSource SoundSourcePrefab;

        private List<SoundSource> soundSources;

        private SoundSource musicSoundSource;

        private SoundSource ambientSoundSource;

        /// <summary>
        /// Counter behind GetNewId. Each play takes the next value, so a lower Id marks a pooled
        /// source that started playing earlier.
        /// </summary>
        private int idCount;

        /// <summary>
        /// Set last in Init. Every play method and ClearAmbient return without acting while it is
        /// false.
        /// </summary>
        private bool isInited;

        public void Init()
        {
            soundSources = new List<SoundSource>();
            for (int i = 0; i < SoundSourcesCount; i++)
            {
                // worldPositionStays false keeps the prefab's local placement under the manager's
                // transform.
                SoundSource soundSource = Instantiate(SoundSourcePrefab, base.transform, worldPositionStays: false);
                soundSource.Init();
                soundSource.name = "SoundSource" + i;
                soundSources.Add(soundSource);
            }

            musicSoundSource = Instantiate(SoundSourcePrefab, base.transform, worldPositionStays: false);
            musicSoundSource.name = "MusicSoundSource";
            ambientSoundSource = Instantiate(SoundSourcePrefab, base.transform, worldPositionStays: false);
            ambientSoundSource.name = "AmbientSoundSource";
            isInited = true;
        }

        public void PlaySound(string resourceId)
        {
            if (!isInited)
            {
                return;
            }
            SoundResourceData resource = ResourceManager.Instance.GetResource<SoundResourceData>(resourceId);
            if (resource != null)
            {
                PlaySound(resource);
            }
            else
            {
                Debug.LogErrorFormat("Can't find sound resource with id = {0}", resourceId);
            }
        }

        public void PlaySound(string resourceId, Vector3 position)
        {
            if (!isInited)
            {
                return;
            }
            SoundResourceData resource = ResourceManager.Instance.GetResource<SoundResourceData>(resourceId);
            if (resource != null)
            {
                // The position travels to the source inside the resource data itself, written onto
                // the object ResourceManager returned.
                resource.Position = position;
                PlaySound(resource);
            }
            else
            {
                Debug.LogErrorFormat("Can't find sound resource with id = {0}", resourceId);
            }
        }

        private void PlaySound(SoundResourceData data)
        {
            if (!isInited)
            {
                return;
            }
            SoundSource soundSource = null;
            if (data == null)
            {
                return;
            }
            // A SoundType outside these three cases leaves soundSource null and ends in the error
            // log below.
            switch (data.SoundType)
            {
                case SoundType.SFX:
                    soundSource = GetFreeSoundSource();
                    break;
                case SoundType.Ambient:
                    soundSource = ambientSoundSource;
                    break;
                case SoundType.Music:
                    soundSource = musicSoundSource;
                    break;
            }
            if (soundSource != null)
            {
                // A fresh id is taken for every play, whatever the source. For pooled sources it
                // records start order for the fallback in GetFreeSoundSource.
                soundSource.Play(GetNewId(), data);
            }
            else
            {
                Debug.LogErrorFormat("Can't find free sound source type {0} for sound with id {1}", data.SoundType, data.Id);
            }
        }

        /// <summary>
        /// isOn means sound enabled, so each AudioSource gets mute = !isOn. The null checks let
        /// this run before Init, and the setting is saved either way.
        /// </summary>
        public void Mute(bool isOn)
        {
            if (musicSoundSource != null && musicSoundSource.source != null)
            {
                musicSoundSource.source.mute = !isOn;
            }
            if (ambientSoundSource != null && ambientSoundSource.source != null)
            {
                ambientSoundSource.source.mute = !isOn;
            }
            if (soundSources != null)
            {
                foreach (SoundSource soundSource in soundSources)
                {
                    if (soundSource != null && soundSource.source != null)
                    {
                        soundSource.source.mute = !isOn;
                    }
                }
            }
            StaticData.Data.SettingsData.IsSoundOn = isOn;
        }

        /// <summary>
        /// Despite the name, the source is chosen by the resource's own SoundType, so a key whose
        /// resource is marked SFX plays on the pool.
        /// </summary>
        public void PlayMusic(string key)
        {
            if (!isInited)
            {
                return;
            }
            SoundResourceData resource = ResourceManager.Instance.GetResource<SoundResourceData>(key);
            if (resource != null)
            {
                PlaySound(resource);
            }
            else
            {
                Debug.LogErrorFormat("Can't find sound resource with id = {0}", key);
            }
        }

        /// <summary>
        /// As in PlayMusic, routing follows the resource's SoundType, not the name of this method.
        /// </summary>
        public void PlayAmbient(string key)
        {
            if (!isInited)
            {
                return;
            }
            SoundResourceData resource = ResourceManager.Instance.GetResource<SoundResourceData>(key);
            if (resource != null)
            {
                PlaySound(resource);
            }
            else
            {
                Debug.LogErrorFormat("Can't find sound resource with id = {0}", key);
            }
        }

        /// <summary>
        /// Stops only the ambient AudioSource; music and pooled SFX keep playing.
        /// </summary>
        public void ClearAmbient()
        {
            if (isInited)
            {
                ambientSoundSource.source.Stop();
            }
        }

        /// <summary>
        /// Destroys the pooled, music and ambient source objects and leaves an empty pool list.
        /// </summary>
        private void Clear()
        {
            if (soundSources != null)
            {
                foreach (SoundSource soundSource in soundSources)
                {
                    Destroy(soundSource.gameObject);
                }
                soundSources = new List<SoundSource>();
            }
            else
            {
                soundSources = new List<SoundSource>();
            }
            if (musicSoundSource != null)
            {
                Destroy(musicSoundSource.gameObject);
            }
            if (ambientSoundSource != null)
            {
                Destroy(ambientSoundSource.gameObject);
            }
        }

        private int GetNewId()
        {
            return idCount++;
        }

        /// <summary>
        /// Returns the first free pooled source. When all are busy, it takes the one with the
        /// lowest Id, which is the earliest started. Example: busy sources with Ids 7, 4 and 9 give
        /// up the one holding 4.
        /// </summary>
        private SoundSource GetFreeSoundSource()
        {
            SoundSource soundSource = null;
            soundSource = soundSources.FirstOrDefault(x => x.IsFree);
            if (soundSource == null)
            {
                int oldestId = soundSources.Min(x => x.Id);
                soundSource = soundSources.FirstOrDefault(x => x.Id == oldestId);
            }
            return soundSource;
        }
    }
}

/*
 * Plays one sound through an AudioSource as a reusable slot. Play takes the clip, position,
 * volume, loop mode and timing from a SoundResourceData and clears IsFree. Each frame, Update
 * starts a delayed sound once its window opens. It stops a non-looping sound once the window ends,
 * which sets IsFree again.
 */
using UnityEngine;
using System;
using Data;

namespace Sound
{
    public class SoundSource : MonoBehaviour
    {
        public int Id { get; set; }

        public bool IsFree;

        public AudioSource source;
        private float duration;
        private float startTimestamp;
        /// <summary>
        /// Negative while a delayed sound is waiting, since startTimestamp then lies in the future.
        /// </summary>
        public float TimePlayed { get { return Time.time - startTimestamp; } }
        public float Duration { get { return duration; } }
        public float StartTimestamp { get { return startTimestamp; } }
        private SoundResourceData data;

        private bool isInited = false;
        private bool isPaused = false;
        public void Init()
        {
            IsFree = true;
            // Prefers an assigned source, then one already on this GameObject, and adds a new
            // AudioSource only when neither exists.
            if (source == null)
            {
                source = GetComponent<AudioSource>();
                if (source == null)
                {
                    source = gameObject.AddComponent<AudioSource>();
                }
            }

            isInited = true;
        }

        public void Play(int id, SoundResourceData data)
        {
            if (!isInited)
            {
                this.Init();
            }

            this.Id = id;
            this.data = data;

            this.transform.position = data.Position;

            source.clip = (AudioClip)data.GetResource();
            try
            {
                // A Duration of zero or less means the whole clip, e.g. a 2.5 s clip with Duration
                // 0 gives 2.5. If there is no clip, reading its length throws and duration falls
                // back to 0.
                duration = data.Duration <= 0 ? source.clip.length : data.Duration;
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception in SoundManager.PlaySound with message = {0}", e.Message);
                duration = 0;
            }

            source.loop = data.PlayMode == SoundPlaymode.Loop;

            if (data.Offset <= 0)
            {
                startTimestamp = Time.time;
                source.Play();
            }
            else
            {
                // A positive Offset does not start playback here: at time 10 with Offset 1.5,
                // startTimestamp becomes 11.5 and Update starts the source then.
                startTimestamp = Time.time + data.Offset;
            }

            source.volume = data.Volume;

            isPaused = false;
            IsFree = false;
        }
        public void Stop()
        {
            source.Stop();
            source.clip = null;
            IsFree = true;
        }
        /// <summary>
        /// isPaused stops Update from restarting or freeing the paused source; only Play clears it.
        /// </summary>
        public void Pause()
        {
            source.Pause();
            isPaused = true;
        }

        /// <summary>
        /// Drives timing: stops non-looping sounds after duration and starts a stopped source
        /// while inside its window, unless it is paused.
        /// </summary>
        void Update()
        {
            if (source != null)
            {
                if (source.isPlaying)
                {
                    // Looping sounds are not stopped here, so they end only through an explicit
                    // Stop.
                    if (Time.time >= startTimestamp + duration && data.PlayMode != SoundPlaymode.Loop)
                    {
                        Stop();
                    }
                }
                else if (!isPaused)
                {
                    // A source that is not playing starts once its window opens, so a sound with
                    // an offset waits for it, and is freed once the window has passed.
                    if (Time.time >= startTimestamp && Time.time <= startTimestamp + duration)
                    {
                        source.Play();
                    }
                    else if (Time.time > startTimestamp + duration)
                    {
                        Stop();
                    }
                }
            }
        }
    }
}

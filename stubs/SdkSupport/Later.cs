// Stand-in support (no vendor library): the SDK stand-ins answer on a later simulated frame, the way
// the real SDKs answer asynchronously. Work queued here runs at the end of a later Engine frame, and
// a reset of the engine drops what is still queued.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SdkStandIns
{
    internal static class Later
    {
        private sealed class Entry
        {
            public int QueuedAtFrame;
            public int FramesLeft;
            public Action Action;
        }

        private static readonly List<Entry> queue = new List<Entry>();
        private static bool hooked;

        /// <summary>Runs the action at the end of the next frame (never within the frame that queued it).</summary>
        public static void NextFrame(Action action)
        {
            Frames(1, action);
        }

        /// <summary>Runs the action after the given simulated seconds (at least the next frame).</summary>
        public static void Seconds(float seconds, Action action)
        {
            int frames = (int)Math.Ceiling(seconds / Engine.FrameStep - 0.0001);
            Frames(Math.Max(1, frames), action);
        }

        /// <summary>Runs the action at the end of the frame that is `frames` frames after this one.</summary>
        public static void Frames(int frames, Action action)
        {
            if (action == null)
                return;
            Hook();
            queue.Add(new Entry { QueuedAtFrame = Engine.FrameCount, FramesLeft = Math.Max(1, frames), Action = action });
        }

        private static void Hook()
        {
            if (hooked)
                return;
            hooked = true;
            Engine.OnFrameEnd += OnFrameEnd;
            Engine.OnReset += OnReset;
        }

        private static void OnFrameEnd()
        {
            int frame = Engine.FrameCount;
            List<Entry> due = null;
            foreach (Entry entry in queue.ToArray())
            {
                // A frame counts once it is a different frame from the one the entry was queued in.
                if (entry.QueuedAtFrame == frame)
                    continue;
                entry.QueuedAtFrame = frame;
                entry.FramesLeft--;
                if (entry.FramesLeft > 0)
                    continue;
                queue.Remove(entry);
                (due ??= new List<Entry>()).Add(entry);
            }
            if (due == null)
                return;
            foreach (Entry entry in due)
            {
                // As in Unity, an exception in one callback is logged and the others still run.
                try
                {
                    entry.Action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void OnReset()
        {
            queue.Clear();
        }
    }
}

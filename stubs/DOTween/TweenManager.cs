// Stand-in for DOTween's update loop (DG.Tweening, Demigiant): keeps the live tweens and advances
// them at the end of each simulated frame (UnityEngine.Engine.OnFrameEnd); a reset kills them all.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        private static readonly List<Tween> s_Live = new List<Tween>();

        static TweenManager()
        {
            Engine.OnFrameEnd += Tick;
            Engine.OnReset += KillAll;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            s_Live.Add(tween);
            return tween;
        }

        /// <summary>Kills a tween without callbacks.</summary>
        internal static void Remove(Tween tween)
        {
            tween.active = false;
            s_Live.Remove(tween);
        }

        /// <summary>Advances every tween that was live when the frame ended by one frame's time.</summary>
        private static void Tick()
        {
            double dt = Time.deltaTime;
            foreach (var t in s_Live.ToArray())
                t.Update(dt);
        }

        private static void KillAll()
        {
            foreach (var t in s_Live)
                t.active = false;
            s_Live.Clear();
        }
    }
}

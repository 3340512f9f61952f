/*
 * A Timeline clip whose template holds flipX and flipY flags; CreatePlayable builds a
 * SpineSkeletonFlipBehaviour playable from that template in the given graph.
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[Serializable]
public class SpineSkeletonFlipBehaviour : PlayableBehaviour
{
    public bool flipX;
    public bool flipY;
}

[Serializable]
public class SpineSkeletonFlipClip : PlayableAsset, ITimelineClipAsset
{
    public SpineSkeletonFlipBehaviour template = new SpineSkeletonFlipBehaviour();

    public ClipCaps clipCaps
    {
        // ClipCaps.None declares no blending, looping, extrapolation or speed support for this
        // clip.
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        return ScriptPlayable<SpineSkeletonFlipBehaviour>.Create(graph, template);
    }
}

/*
 * Timeline clip asset that builds the runtime behaviour for one clip, from template and the target
 * resolved against the graph.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Com.LuisPedroFonseca.ProCamera2D;

[Serializable]
public class PC2DAddOrRemoveCameraTargetClip : PlayableAsset, ITimelineClipAsset {

    public PC2DAddOrRemoveCameraTargetBehaviour template = new PC2DAddOrRemoveCameraTargetBehaviour();
    public ExposedReference<Transform> cameraTarget;


    public TimelineClip ClipReference { get; set; }


    public ClipCaps clipCaps { get { return ClipCaps.None; } }


    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) {
        var playable = ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>.Create(graph, template);
        var clone = playable.GetBehaviour();
        // Passes on the TimelineClip that the track stored on this asset; the behaviour reads it
        // for its start time and display name.
        clone.ClipReference = ClipReference;
        clone.cameraTarget = cameraTarget.Resolve(graph.GetResolver());
        return playable;
    }
}

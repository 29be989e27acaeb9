using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Com.LuisPedroFonseca.ProCamera2D;


[TrackColor(1, 0, 0.3403339f)]
[TrackClipType(typeof(PC2DAddOrRemoveCameraTargetClip))]
public class PC2DAddOrRemoveCameraTargetTrack : TrackAsset {

    /// <summary>
    /// Runs before the clips' playables are created, so every clip gets its TimelineClip reference
    /// before the behaviours copy it.
    /// </summary>
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) {
        // Retrieve the timeline clips (not the same as our custom), cause we will need its info
        var clips = GetClips();

        // Go through the timeline clips and pass it to our behaviour so we can use during runtime
        foreach (var timelineClip in clips) {
            // Other asset types on the track are skipped by the null check.
            var clip = timelineClip.asset as PC2DAddOrRemoveCameraTargetClip;
            if (clip != null)
                clip.ClipReference = timelineClip;
        }

        // Create the mixer using our own behaviour
        return ScriptPlayable<PC2DAddOrRemoveCameraTargetMixerBehaviour>.Create(graph, inputCount);
    }
}

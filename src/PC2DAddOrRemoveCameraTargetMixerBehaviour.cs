using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Com.LuisPedroFonseca.ProCamera2D;


public class PC2DAddOrRemoveCameraTargetMixerBehaviour : PlayableBehaviour {

    /// <summary>
    /// Root time seen on the previous frame; starts at 0, so a clip starting at 0 fires on the
    /// first frame whose time is above 0.
    /// </summary>
    float _currentTime;


    /// <summary>
    /// Adds or removes the camera target of each clip when playback enters that clip.
    /// </summary>
    public override void ProcessFrame(Playable playable, FrameData info, object playerData) {
        // Get the inputs count
        int inputCount = playable.GetInputCount();

        // Get the root playable where we can retrieve its current time
        var rootPlayable = playable.GetGraph().GetRootPlayable(0);
        // Uses the root playable's time because the action depends on the timeline's absolute
        // position, not on the clip's local time.
        float rootClipTime = (float)rootPlayable.GetTime();

        // Go through all input clips in track
        for (int i = 0; i < inputCount; i++) {
            // Get the playable associated with this clip to then obtain the behaviour
            var inputPlayable = (ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>)playable.GetInput(i);
            PC2DAddOrRemoveCameraTargetBehaviour input = inputPlayable.GetBehaviour();

            // In edit mode, scrubbing the timeline never changes the camera's targets.
            if (Application.isPlaying) {
                // Checking if we just got into the clip, so we can call the events
                if (_currentTime <= input.ClipStartTime && rootClipTime > input.ClipStartTime) {
                    if (input.action == PC2DAddOrRemoveCameraTarget.Add) {
                        ProCamera2D.Instance.AddCameraTarget(input.cameraTarget);
                    }
                    else {
                        ProCamera2D.Instance.RemoveCameraTarget(input.cameraTarget);
                    }
                }
            }
        }

        // Storing the current time for next frame 
        _currentTime = rootClipTime;
    }
}

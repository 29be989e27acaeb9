/*
 * Extends Unity's standalone input module so other code can reach the object under a given touch
 * through a static instance. It also runs its own drag step, where a drag starts once the pointer
 * passes a squared-distance threshold.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MyInputModule : StandaloneInputModule {
    public static MyInputModule instance;

	protected override void Awake()
	{
		base.Awake();
		// Each Awake overwrites this, so with several modules the last one awakened is kept.
		instance = this;
	}



	public GameObject GetCurrenObj(int i=0)
	{
		// Touch i exists only when touchCount is at least i+1; index 1, for example, needs two
		// touches, otherwise the result is null.
		if (input.touchCount < i+1)
		{
			return null;
		}
		bool pressed,released;
		var pointerData = GetTouchPointerEventData(UnityEngine.Input.GetTouch(i), out pressed, out released);
		return pointerData.pointerCurrentRaycast.gameObject;
	}




	protected override void ProcessDrag(PointerEventData pointerEvent)
	{
		if (!pointerEvent.IsPointerMoving() ||
			Cursor.lockState == CursorLockMode.Locked ||
			pointerEvent.pointerDrag == null)
			return;

		if (!pointerEvent.dragging
			&& ShouldStartDrag(pointerEvent.pressPosition, pointerEvent.position, eventSystem.pixelDragThreshold, pointerEvent.useDragThreshold))
		{
			ExecuteEvents.Execute<IBeginDragHandler>(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.beginDragHandler);
			pointerEvent.dragging = true;
		}

		// Drag notification
		if (pointerEvent.dragging)
		{
            if (pointerEvent.pointerPress != pointerEvent.pointerDrag)
            {
                // Once a drag targets a different object than the press, that press can no longer
                // count as a click; pointerPress itself stays set.
                pointerEvent.eligibleForClick = false;
                pointerEvent.rawPointerPress = null;
            }

            ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
        }
    }

    static bool ShouldStartDrag(Vector2 pressPos, Vector2 currentPos, float threshold, bool useDragThreshold)
    {
        if (!useDragThreshold)
            return true;

        // Comparing squared lengths avoids a square root: with a 10-pixel threshold, a move of (6,
        // 8) gives 100 ≥ 100 and starts the drag.
        return (pressPos - currentPos).sqrMagnitude >= threshold * threshold;
    }
}

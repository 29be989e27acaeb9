/*
 * Pressure switch that launches a block toward destinationPoint once: the first trigger entry sets
 * the block's Rigidbody2D velocity to triggerSpeed along the start-to-destination line, and Update
 * zeroes it when the block has travelled the start-to-destination distance. Start records the
 * start position and that distance, and OnResetScene, run on GameResponse.onLevelReSet, puts the
 * block back and rearms the switch.
 */
using UnityEngine;

public class SwitchMoveBlock : MonoBehaviour
{
    public Transform destinationPoint;
    public Rigidbody2D blockRb;
    public float triggerSpeed = 10;
    bool hasTriggered;
    Vector2 beforeTriggerPos;
    float maxDis;
    public Sprite btnChanged;
    Sprite rawBtn;

    private void OnDrawGizmos()
    {
        //画方盘目标指向线
        Gizmos.DrawLine(blockRb.transform.position,destinationPoint.position);
    }
    private void Start()
    {
        beforeTriggerPos = blockRb.transform.position;
        // Distance from start to target, e.g. 5 units, that Update uses as the stopping point.
        maxDis = ((Vector2)destinationPoint.position - beforeTriggerPos).magnitude;
        rawBtn = GetComponent<SpriteRenderer>().sprite;
        Game.Singleton<GameResponse>.Instance.onLevelReSet += OnResetScene;
    }
    private void OnDestroy()
    {
        Game.Singleton<GameResponse>.Instance.onLevelReSet -= OnResetScene;
    }
    /// <summary>
    /// 关卡重置时恢复初始状态
    /// </summary>
    private void OnResetScene()
    {
        hasTriggered = false;
        GetComponent<SpriteRenderer>().sprite  = rawBtn;
        blockRb.transform.position = beforeTriggerPos;
        // Velocity is cleared along with the position, otherwise a block reset mid-move would keep
        // sliding.
        blockRb.velocity = Vector2.zero;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (hasTriggered)
        {
            return;
        }
        // Direction comes from the recorded start, not the block's current position, so it stays
        // the same on every level play.
        var dir = ((Vector2)destinationPoint.position - beforeTriggerPos).normalized;
        blockRb.velocity = dir * triggerSpeed;
        hasTriggered = true;   
        GetComponent<SpriteRenderer>().sprite = btnChanged;
    }

    private void Update()
    {
        if (hasTriggered)
        {
            var dis = ((Vector2)blockRb.transform.position - beforeTriggerPos).magnitude;
            // Stops on the first frame the block reaches maxDis; its position isn't clamped, so it
            // may rest up to one frame's travel beyond the destination.
            if (dis >= maxDis)
            {
                blockRb.velocity  = Vector2.zero;
            }
        }
    }
}

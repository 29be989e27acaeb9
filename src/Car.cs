/*
 * Resets a car to a physical, visible state when the level resets, and lets it slide into a circle
 * by disabling its collisions and hiding it inside a sprite mask. Start subscribes OnSceneReset to
 * the shared reset event and OnDestroy removes it. OnSceneReset undoes the collider and mask
 * changes that OnInCircle makes.
 */
using DG.Tweening;
using UnityEngine;
public class Car : MonoBehaviour
{
    void Start()
    {
        Game.Singleton<GameResponse>.Instance.onLevelReSet += OnSceneReset;
    }
    private void OnDestroy()
    {
        Game.Singleton<GameResponse>.Instance.onLevelReSet -= OnSceneReset;
    }
    void OnSceneReset()
    {
        this.GetComponent<Collider2D>().enabled = true;
        Collider2D[] cols = GetComponentsInChildren<Collider2D>();
        foreach (var item in cols)
        {
            item.enabled = true;
        }
        // Clearing velocities stops a car that was sent into a circle from drifting after the
        // reset.
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Rigidbody2D[] rd = GetComponentsInChildren<Rigidbody2D>();
        foreach (var item in rd)
        {
            item.angularVelocity = 0;
            item.velocity = Vector2.zero;
        }
        this.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
        SpriteRenderer[] crs = GetComponentsInChildren<SpriteRenderer>();
        foreach (var item in crs)
        {
            item.maskInteraction = SpriteMaskInteraction.None;
        }

    }
    public void OnInCircle(Vector3 pos)
    {
        this.GetComponent<Collider2D>().enabled = false;
        Collider2D[] cols = GetComponentsInChildren<Collider2D>();
        foreach (var item in cols)
        {
            item.enabled = false;
        }
        this.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
        SpriteRenderer[] crs = GetComponentsInChildren<SpriteRenderer>();
        foreach (var item in crs)
        {
            item.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
        }

        // The direction is normalized in 3D before the Vector2 conversion drops z, so a z offset
        // lowers the planar speed. A target 3 right and 4 up gives velocity (3, 4), which is speed
        // 5.
        this.GetComponent<Rigidbody2D>().velocity = (pos - transform.position).normalized * 5f;
    }
}

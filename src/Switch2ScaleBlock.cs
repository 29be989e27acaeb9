/*
 * Pressure switch that stretches or shrinks a block once: the first trigger entry swaps the button
 * sprite and tweens the block's SpriteRenderer size toward sizeTar, resizing its BoxCollider2D in
 * step. Awake records the original size and sprite, and OnResetScene, run on
 * GameResponse.onLevelReSet, kills any running tween and restores them.
 */
using DG.Tweening;
using UnityEngine;

public class Switch2ScaleBlock : MonoBehaviour
{
    public Transform block;
    public float time = 0.6f;
    public Vector2 sizeTar;
    bool hasTriggered;
    Tweener scaleT;
    public Sprite btnChanged;
    Sprite btnBefore;
    Vector2 sizeRaw;
    void Awake()
    {
        btnBefore = GetComponent<SpriteRenderer>().sprite;
        // Read in Awake, before any trigger can change it, so reset always returns to the scene's
        // starting size.
        sizeRaw = block.GetComponent<SpriteRenderer>().size;
        Game.Singleton<GameResponse>.Instance.onLevelReSet += OnResetScene;
    }
    private void OnDestroy()
    {
        Game.Singleton<GameResponse>.Instance.onLevelReSet -= OnResetScene;
    }
    private void OnResetScene()
    {
        hasTriggered = false;
        if (scaleT != null)
        {
            scaleT.Kill();
        }
        var sr = GetComponent<SpriteRenderer>();
        if (btnBefore != null)
        {
            sr.sprite = btnBefore;
        }
        block.GetComponent<SpriteRenderer>().size = sizeRaw;
        var coll = block.GetComponent<BoxCollider2D>();
        coll.size = sizeRaw;
        // An offset of minus half the height keeps the collider's top edge at the block's pivot,
        // matching how the tween resizes it.
        coll.offset = new Vector2(0, -sizeRaw.y * 0.5f);
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (hasTriggered)
        {
            return;
        }
        hasTriggered = true;
        var sr = GetComponent<SpriteRenderer>();
        sr.sprite = btnChanged;
        var coll = block.GetComponent<BoxCollider2D>();
        SpriteRenderer blockSr = block.GetComponent<SpriteRenderer>();
        // Only the height comes from the Inspector value; the width stays at the block's current
        // width.
        sizeTar = new Vector2(blockSr.size.x, sizeTar.y);
        scaleT = DOTween.To(() => { return blockSr.size; }, v =>
        {
            blockSr.size = v;
            coll.size = v;
            coll.offset = new Vector2(0, -v.y * 0.5f);
        },
        sizeTar, time).OnComplete(() =>
        {
            // Clearing the handle on completion keeps a later reset from killing a tween that has
            // already finished.
            scaleT = null;//动画底层会自动kill
        });
    }
}

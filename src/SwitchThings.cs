/*
 * Serves as the base for one-shot switches. Awake subscribes to level reset and OnDestroy
 * unsubscribes. Any collider entering swaps the sprite to triggerAfter, disables triggerCollider
 * and sets hasTriggered, and reset undoes all three. Subclasses override these hooks and call the
 * base first, so the subscription and sprite handling still run.
 */
using UnityEngine;

/// <summary>
/// 触发物
/// </summary>
public class SwitchThings : MonoBehaviour
{
    public SpriteRenderer switchSpriteRenderer;
    public Sprite triggerBefore;
    public Sprite triggerAfter;
    public BoxCollider2D triggerCollider;

    protected bool hasTriggered;
    protected virtual void Awake()
    {
        Game.Singleton<GameResponse>.Instance.onLevelReSet += OnLevelReset;
    }

    protected virtual void OnDestroy()
    {
        Game.Singleton<GameResponse>.Instance.onLevelReSet -= OnLevelReset;
    }

    protected virtual void OnLevelReset()
    {
        switchSpriteRenderer.sprite = triggerBefore;
        triggerCollider.enabled = true;
        hasTriggered = false;
    }


    protected virtual void OnTriggerEnter2D(Collider2D collision)
    {
        //修改图片
        switchSpriteRenderer.sprite = triggerAfter;
        //禁用碰撞体
        triggerCollider.enabled = false;


        hasTriggered = true;
    }



}

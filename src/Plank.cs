/*
 * Seesaw that breaks off its end pieces when hit hard. OnCollisionEnter2D compares the first
 * contact's impulse with breakForce, picks the right piece, the left piece or both by the local
 * hit position, detaches them through BreakPlank and shrinks this object's BoxCollider2D to the
 * Vector4 preset for what remains. Start records the original positions and collider shape, and
 * OnResetPlank, run on GameResponse.onLevelReSet, reattaches both pieces and restores that state.
 */
using UnityEngine;

/// <summary>
/// 跷跷板
/// </summary>
public class Plank : MonoBehaviour
{
    //子物体的关节
    public Transform pR;
    public Transform pL;
    //被打断后的剩余物块碰撞器信息（OffsetX，OffsetY，SizeX，SizeY）
    public Vector4 pLLeft;
    /// <summary>
    /// Each preset packs offset into x, y and size into z, w; pLLeft is applied after the right
    /// piece breaks and pRLeft after the left piece breaks.
    /// </summary>
    public Vector4 pRLeft;
    //被打断后的自己碰撞器信息（OffsetX，OffsetY，SizeX，SizeY）
    public Vector4 center;
    /// <summary>
    /// Captured once in Start, so a reset returns to the layout the plank had when the level began.
    /// </summary>
    private Vector3 rawPos;
    private Vector3 rawPosR;
    private Vector3 rawPosL;
    private Vector2 rawSize;
    private Vector2 rawOffset;
    //打碎的力
    public float breakForce = 10;
    private void Start()
    {
        rawPos = transform.position;
        rawPosR = pR.position;
        rawPosL = pL.position;
        var collider2D = GetComponent<BoxCollider2D>();
        rawSize = collider2D.size;
        rawOffset = collider2D.offset;
        Game.Singleton<GameResponse>.Instance.onLevelReSet += OnResetPlank;
    }
    private void OnDestroy()
    {
        Game.Singleton<GameResponse>.Instance.onLevelReSet -= OnResetPlank;
    }

    void OnResetPlank()
    {
        transform.position = rawPos;
        pR.position = rawPosR;
        // Pieces are reparented before their rotation and scale are reset, so the zeroed local
        // values are relative to the plank again; turning off simulation keeps them from falling
        // while attached.
        pL.SetParent(transform);
        pR.SetParent(transform);
        pR.GetComponent<Rigidbody2D>().simulated = false;
        pR.localEulerAngles = Vector3.zero;
        pL.position = rawPosL;
        pL.GetComponent<Rigidbody2D>().simulated = false;
        pL.localEulerAngles = Vector3.zero;
        pL.localScale = Vector3.one;
        pR.localScale = Vector3.one;
        var rb = GetComponent<Rigidbody2D>();
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0;
        var collider = GetComponent<BoxCollider2D>();
        collider.size = rawSize;
        collider.offset = rawOffset;
    }
    /// <summary>
    /// 碰撞并分离子物体
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only the first contact's normal impulse is checked, so the break depends on how hard the
        // hit lands along the contact normal, not on the other body's speed alone.
        var impactForce = collision.contacts[0].normalImpulse;
        //碰撞力大时
        if (impactForce >= breakForce)
        {
            var localHitPos = transform.InverseTransformPoint(collision.contacts[0].point);

            BoxCollider2D col = GetComponent<BoxCollider2D>();
            //右方碰撞
            if (localHitPos.x >= pR.localPosition.x && pR.parent == transform)
            {
                BreakPlank(pR);
                col.offset = new Vector2(pLLeft.x, pLLeft.y);
                col.size = new Vector2(pLLeft.z, pLLeft.w);
                Game.UnitySingleton<Game.SoundManager>.Instance.PlaySound2D("木板被打碎");
            }
            //左方碰撞
            else if (localHitPos.x <= pL.localPosition.x && pL.parent == transform)
            {
                BreakPlank(pL);
                col.offset = new Vector2(pRLeft.x, pRLeft.y);
                col.size = new Vector2(pRLeft.z, pRLeft.w);
                Game.UnitySingleton<Game.SoundManager>.Instance.PlaySound2D("木板被打碎");
            }
            //中心碰撞
            else
            {
                BreakPlank(pR);
                BreakPlank(pL);
                col.offset = new Vector2(center.x, center.y);
                col.size = new Vector2(center.z, center.w);
            }
        }
    }
    /// <summary>
    /// 打碎子物体
    /// </summary>
    /// <param name="p"></param>
    private void BreakPlank(Transform p)
    {
        // Makes breaking idempotent: a piece already detached is left alone, so its particles
        // don't replay.
        if (p.transform.parent != transform)
        {
            return;
        }
        p.transform.SetParent(null);
        p.GetComponent<Rigidbody2D>().simulated = true;
        // Each piece needs a ParticleSystem on itself or a child, otherwise this call gets null.
        p.GetComponentInChildren<ParticleSystem>().Play();
    }
}

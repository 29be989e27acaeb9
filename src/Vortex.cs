/*
 * Works as linked teleport vortices. A Cube- or Player-tagged object entering one is pulled in and
 * shrunk. The linked vortex then places it at its own centre, launches it along its direction and
 * restores its scale. Both vortices keep the object in justEffect from capture until one second
 * after its scale returns, so neither absorbs it again meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game;
using UnityEngine;

public class Vortex : MonoBehaviour
{
    /// <summary>
    /// 方向
    /// </summary>
    private Vector2 dir;

    /// <summary>
    /// 控制方向点
    /// </summary>
    public Transform dirPoint;

    /// <summary>
    /// 离开时的旋涡
    /// </summary>
    public Vortex anotherVortex;

    /// <summary>
    /// 速度
    /// </summary>
    public float speed = 4;

    /// <summary>
    /// 该黑洞是否可以使玩家和方块进入
    /// </summary>
    public bool isCanGetIn = true;

    /// <summary>
    /// These flags choose which of the two tags this vortex accepts.
    /// </summary>
    [HideInInspector]
    public bool translateCube = true;

    [HideInInspector]
    public bool translateBall = true;

    /// <summary>
    /// 表示近期被黑洞影响过得物体，进入黑洞的物体加入表示黑洞所影响的碰撞器
    /// </summary>
    public List<Transform> justEffect = new List<Transform>();

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, dirPoint.position);
    }

    /// <summary>
    /// dir is computed once here, so moving dirPoint later does not change the launch direction.
    /// </summary>
    private void Start()
    {
        //归集方向
        dir = (dirPoint.position - transform.position).normalized;

        // A closed vortex gets half-transparent black particles, and OnTriggerEnter2D ignores
        // everything.
        if (!isCanGetIn)
        {
            ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem p in particleSystems)
            {
                var main = p.main;
                main.startColor = new Color(0f, 0f, 0f, .5f);
            }
        }
    }

    /// <summary>
    /// 吸收
    /// </summary>
    /// <param name="tar"></param>
    public void Attract(Transform tar,Vector3 rawScale)
    {
        //清零速度
        tar.GetComponent<Rigidbody2D>().velocity = Vector2.zero;

        //表示黑洞吸收的碰撞器，用于避免重触发吸收事件
        justEffect.Add(tar);

        //表示黑洞退出时的碰撞器，用于阻止刚吸收完就吐出 来导致的吸收与吐出的死循环
        anotherVortex.justEffect.Add(tar);

        //停止之前的动画
        tar.DOKill();

        //移动到指定位置
        tar.DOMove(transform.position, .7f);

        //缩小后从另一个旋涡吐出
        tar.DOScale(Vector3.zero, .2f).OnComplete(() => { anotherVortex.SpitOut(tar,rawScale); });
    }

    /// <summary>
    /// 表示该黑洞吐出
    /// </summary>
    public void SpitOut(Transform tar,Vector3 rawScale)
    {
        //将目标移动到旋涡位置（防止实际旋涡位置和动画位置有偏差）
        tar.position = transform.position;

        // The DOKill below also stops Attract's 0.7 s move tween, which outlasts the 0.2 s shrink.
        tar.GetComponent<Rigidbody2D>().velocity = dir * speed;

        tar.DOKill();

        tar.DOScale(rawScale, .2f).OnComplete(()=> { StartCoroutine(DelayReMoveJustEffectList(tar)); });

        UnitySingleton<SoundManager>.Instance.PlaySound2D("黑洞", 1);
    }

    IEnumerator DelayReMoveJustEffectList(Transform tar)
    {
        // Runs on the exit vortex and clears the object from both lists.
        yield return new WaitForSeconds(1);
        justEffect.Remove(tar);
        anotherVortex.justEffect.Remove(tar);
    }

    /// <summary>
    /// 碰撞器插入黑洞的范围
    /// </summary>
    /// <param name="collision"></param>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!isCanGetIn) return;

        //玩家 或者 方块 进入时
        if ((translateCube && collision.tag.Equals("Cube")) || (translateBall && collision.tag.Equals("Player")))
        {
           //不是通过另一个黑洞的吐出而进入的
            if (!justEffect.Contains(collision.transform))
            {
               //吸收
                Attract(collision.transform,collision.transform.localScale);
            }
        }
    }
}

/*
 * Drives the player's ball through one aim-and-shoot cycle. Awake subscribes to level reset, the
 * begin-action signal and press down/up events, and OnDestroy unsubscribes from them. A press sets
 * the aiming flag and slows time to 0.1. While the flag is set, each LateUpdate rebuilds a
 * 20-point trajectory preview from PlayerCtr's drag vector. Release restores normal time and gives
 * the ball velocity shootDir × curSpeed. Update keeps the slow-motion and no-collision timers that
 * IsSleep reads, and collisions reset the second timer.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using Game;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallCtr : MonoBehaviour
{
    public LineRenderer lr;
    public LineRenderer lr2;

    private Camera cam;
    public Rigidbody2D rb2d;
    public SpriteRenderer sr;
    public ParticleSystem particle;
    private Vector2 shootDir;

    private bool preparingShooting;  //ready
    private float pressStrength;

    public float maxSpeed = 100;  //100
    public float curSpeed = 5;
    public float speedFactor = 0.01f;

    private Vector3[] preparePoints = new Vector3[20];
    public bool reverseDir = true;

    private Coroutine setfaceCor;

    private float sleepTime;
    private float unHitTime;

    private int speedAnimationID;
    public Animator an;
    public GameObject highSpeedParticle;

    public float highSpeed = 5f;

    private void Awake()
    {
        cam = Camera.main;
        Game.Singleton<GameResponse>.Instance.onLevelReSet += OnLevelReset;
        UIResponse.BeginActionComplete += OnControlStart;
        Game.Singleton<GameResponse>.Instance.onPressDown += StartToPrepareShoot;
        Game.Singleton<GameResponse>.Instance.onPressUp += Shoot;

        speedAnimationID = Animator.StringToHash("Ball_Speed");
        an = GetComponent<Animator>();
    }
    private void OnDestroy()
    {
        Game.Singleton<GameResponse>.Instance.onLevelReSet -= OnLevelReset;
        UIResponse.BeginActionComplete -= OnControlStart;
        Game.Singleton<GameResponse>.Instance.onPressDown -= StartToPrepareShoot;
        Game.Singleton<GameResponse>.Instance.onPressUp -= Shoot;
    }



    public void OnLevelReset()
    {
        // Zeroing the velocity, making the body kinematic and putting it to sleep freezes the ball
        // in place until OnControlStart turns physics back on.
        rb2d.velocity = Vector2.zero;
        rb2d.isKinematic = true;
        rb2d.Sleep();           //禁止响应物理
    }
    public void OnControlStart()
    {
        rb2d.isKinematic = false;
        rb2d.WakeUp();


        // Registers the ball as a ProCamera2D target so the main camera follows it once play
        // starts.
        ProCamera2D cam = LevelCtr.instance.mainCam.GetComponent<ProCamera2D>();
        cam.AddCameraTarget(transform);


    }
    private void Update()
    {
        float speed = rb2d.velocity.magnitude;
        // sleepTime only builds up while speed is at most 5, and any faster frame clears it. Short
        // slow dips therefore never count as resting.
        if(speed <= 5)
        {
            sleepTime += Time.deltaTime;
        }else if(speed > 5)
        {
            sleepTime = 0;
        }

        // unHitTime grows every frame and is cleared only in OnCollisionEnter2D.
        unHitTime += Time.deltaTime;


        an.SetFloat(speedAnimationID, speed);

        if(speed > highSpeed)
        {
            // Checking activeInHierarchy first avoids calling SetActive again on every frame the
            // state is unchanged.
            if (!highSpeedParticle.activeInHierarchy)
            {
                highSpeedParticle.SetActive(true);
            }

        }
        else
        {
            if (highSpeedParticle.activeInHierarchy)
            {
                highSpeedParticle.SetActive(false);
            }

        }


    }


    /// <summary>
    /// 低速超过1秒，或者2秒没有碰撞，可以认为目前状态为静止了
    /// </summary>
    /// <returns></returns>
    public bool IsSleep()
    {
        // Example: a ball moving at 3 for 1.2 s returns true. A fast ball with no contact for 2.5
        // s also returns true.
        return sleepTime > 1 || unHitTime > 2;
    }



    private void LateUpdate()
    {
        if (preparingShooting)
        {
            PreparingShootDir();
        }
    }


    void StartToPrepareShoot(Vector2 pos)
    {
        // Unity's overloaded equality treats a destroyed object as null, so the handler returns
        // early in that case.
        if (this.gameObject == null)
            return;

        preparingShooting = true;
        // Slows the world to a tenth of normal speed while aiming. Shoot sets it back to 1.
        Time.timeScale = 0.1f;
        an.Play("Ball_PreparingShoot");
        UnitySingleton<SoundManager>.Instance.PlaySound2D("拖拽", 1f);
    }

    void ChangeSkin(int i)
    {
    }
    void PreparingShootDir()
    {
        shootDir = PlayerCtr.instance.dirVector.normalized;
        if (reverseDir)
        {
            shootDir = -shootDir;
        }

        // Speed grows with drag length in screen pixels. For example, a 300 px drag × 0.01 gives
        // 3, which is then clamped to the range 0 to maxSpeed.
        curSpeed = PlayerCtr.instance.dirVector.magnitude * speedFactor;
        curSpeed = Mathf.Clamp(curSpeed, 0, maxSpeed);

        for (int i = 0; i < preparePoints.Length; i++)
        {
            // Samples are 0.05 s apart, so the 20 points cover t = 0 to 0.95 s. Each one is a
            // projectile position from the ball's current spot, with a gravity term of 0.51 × g ×
            // gravityScale × t².
            float time = i * 0.05f;
            float x = shootDir.x * curSpeed * time;
            float y = shootDir.y * curSpeed * time + 0.51f * Physics2D.gravity.y * rb2d.gravityScale * time * time;
            preparePoints[i] = transform.position + new Vector3(x, y, 0);
        }
        lr.positionCount = preparePoints.Length;
        lr.SetPositions(preparePoints);
    }


    void Shoot(Vector2 endPos)
    {
        // A release only launches if a press started aiming first.
        if (!preparingShooting)
        {
            return;
        }
        Time.timeScale = 1f;
        preparingShooting = false;
        rb2d.velocity = shootDir * curSpeed;

        // preparePoints[0] is the t = 0 sample taken at the last preview, so the ball is put back
        // at the spot the preview started from.
        transform.position = preparePoints[0];
        lr2.positionCount = 0;
        lr.positionCount = 0;

        sleepTime = 0;

        an.Play("Ball_Shoot");
        // The integer overload excludes its upper bound, so index is 0, 1 or 2 and each of the
        // three launch sounds is equally likely.
        int index = UnityEngine.Random.Range(0, 3);
        if (index == 0)
        {
            UnitySingleton<SoundManager>.Instance.PlaySound2D("发射", 1f);
        }
        else if (index == 1)
        {
            UnitySingleton<SoundManager>.Instance.PlaySound2D("球发射1", 1f);
        }
        else
        {
            UnitySingleton<SoundManager>.Instance.PlaySound2D("球发射2", 1f);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only the first contact's normal impulse is read.
        float force = collision.contacts[0].normalImpulse;

        if (force > 3)
        {

        }

        unHitTime = 0;
        // The threshold is impulse per unit of mass. For example, an impulse of 30 on mass 2 gives
        // 15, which is above 10, so the impact effect plays at the contact point.
        if ((force / rb2d.mass) > 10)
        {
            particle.Play();
            particle.transform.position = collision.contacts[0].point;  //撞击的地方 
        }


    }


    /// <summary>
    /// Every 0.03 s this recomputes the preview from the ball's current position and drops the
    /// leading point. The line shrinks from 20 points down to 2, then the coroutine ends.
    /// </summary>
    IEnumerator HideDirPoints()
    {
        int startIndex = 0;
        while (startIndex < preparePoints.Length - 1)
        {
            yield return new WaitForSeconds(0.03f);
            lr.positionCount = preparePoints.Length - startIndex;

            for (int i = 0; i < preparePoints.Length; i++)
            {
                float time = i * 0.05f;
                float x = shootDir.x * curSpeed * time;
                float y = shootDir.y * curSpeed * time + 0.51f * Physics2D.gravity.y * rb2d.gravityScale * time * time;
                preparePoints[i] = transform.position + new Vector3(x, y, 0);
            }

            for (int i = 0; i < lr.positionCount; i++)
            {
                lr.SetPosition(i, preparePoints[startIndex + i]);
            }

            startIndex++;
        }
    }
}

/*
 * Drives a cube's animation from its motion and from nearby balls, and animates it falling into a
 * ring. Awake hooks the level-reset and camera-move-finished events. Reset makes the body
 * kinematic, and OnCamMoveFinished makes it dynamic again. OnInRing tweens the cube away, and
 * while that tween handle is set, animation changes are blocked until the tween ends or a reset
 * kills it.
 */
using DG.Tweening;
using Game;
using UnityEngine;

public class Cube : MonoBehaviour
{
    public Rigidbody2D rb2d;
    public Animator an;
    Tween moveInRingT = null;
    /// <summary>
    /// One slot is enough, because only whether any ball is in range matters.
    /// </summary>
    Collider2D[] inDisColliders = new Collider2D[1];
    int ballLayer;
    float disScare = 5f;
    float hitTime = 0f;

    public void Awake()
    {
        ballLayer = LayerMask.NameToLayer("Ball");
        GameResponse.Instance.onLevelReSet += OnScnenReset;
        UIResponse.BeginActionComplete += OnCamMoveFinished;
    }

    void OnDestroy()
    {
        GameResponse.Instance.onLevelReSet -= OnScnenReset;
        UIResponse.BeginActionComplete -= OnCamMoveFinished;
    }

    void Update()
    {
        // After a hit animation starts, this timer holds that state for 2 seconds before Update
        // picks another.
        if(hitTime < 2f)
        {
            hitTime += Time.deltaTime;
        }
        else if (moveInRingT == null)
        {
            if (rb2d.velocity.magnitude > 0.2f)
            {
                an.Play("Cube_Hit");
                hitTime = 0f;
            }
            else if(Physics2D.OverlapCircleNonAlloc(transform.position, disScare * transform.localScale.x, inDisColliders, 1<< ballLayer) > 0)
            {
                // Reached when the cube is nearly still and a Ball-layer collider lies within 5
                // times its x scale, e.g. 10 units at scale 2.
                an.Play("Cube_Shoot");
            }
            else
            {
                an.Play("Cube_Normal");
            }
        }
    }

    void OnScnenReset()
    {
        // The null assignment runs whether or not a tween existed.
        if (moveInRingT != null) moveInRingT.Kill(); moveInRingT = null;
        GetComponent<Collider2D>().enabled = true;
        GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
        rb2d.simulated = true;
        rb2d.velocity = Vector2.zero;
        rb2d.isKinematic = true;
        rb2d.angularVelocity = 0;
        gameObject.SetActive(true);
    }

    void OnCamMoveFinished()
    {
        rb2d.velocity = Vector2.zero;
        rb2d.Sleep();
        rb2d.isKinematic = false;
    }

    public void OnInRing(Vector3 ringPos)
    {
        GetComponent<Collider2D>().enabled = false;
        var trail = transform.GetChild(0);
        trail.eulerAngles = Vector3.zero;
        trail.GetComponent<ParticleSystem>().Play();
        GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
        // Moves the cube to 1.5 units below the ring over 1.8 seconds, then stops its physics and
        // hides it.
        moveInRingT = transform.DOMove(ringPos - Vector3.up * 1.5f, 1.8f).OnComplete(() =>
        {
            rb2d.simulated = false;
            gameObject.SetActive(false);
            moveInRingT = null;
        });
        an.Play("Cube_InRing");
        SoundManager.Instance.PlaySound2D("砖块掉进黑洞的声音", 1f);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.transform.tag == "Player")
        {
            SoundManager.Instance.PlaySound2D("砖块被打中", 1f);
        }
        else
        {
            SoundManager.Instance.PlaySound2D("砖块掉到地上", 1f);
        }
    }
}

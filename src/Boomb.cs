/*
 * Implements a bomb that explodes when hit with a normal impulse of at least triggerImpulse, or
 * when another bomb calls Explode. An explosion pushes every other rigidbody within effectRange
 * away from the bomb and sets off any bombs in range in a chain. It then hides its sprite and
 * collider, plays its child particle and a sound, and deactivates itself after 1 s. A level reset
 * restores everything.
 */
using Game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boomb : MonoBehaviour
{
    public float effectRange = 2f;
    public float effectPower = 5000f;

    public float triggerImpulse = 5f;

    private Coroutine disappearCor;

    bool hasTrigger;

    // Start is called before the first frame update
    void Start()
    {
        Game.Singleton<GameResponse>.Instance.onLevelReSet += OnResetScene;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, effectRange);
    }

    private void OnDestroy()
    {
        Game.Singleton<GameResponse>.Instance.onLevelReSet -= OnResetScene;
    }
    void OnResetScene()
    {
        this.hasTrigger = false;
        this.gameObject.SetActive(true);
        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<Collider2D>().enabled = true;
        // Stopping the pending coroutine keeps a bomb that is reset within its 1 s fade from being
        // switched off again right after it is restored.
        if (disappearCor != null)
        {
            StopCoroutine(disappearCor);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.contacts[0].normalImpulse < triggerImpulse)
        {
            return;
        }

        Explode();


    }

    public void Explode()
    {
        if (hasTrigger)
        {
            return;
        }

        // The flag is set before the overlap scan. Bombs triggered in the chain that reach back to
        // this one then return at once instead of recursing without end.
        hasTrigger = true;

        Collider2D[] cs = Physics2D.OverlapCircleAll(transform.position, effectRange);
        foreach (var item in cs)
        {
            // The scan also finds this bomb's own collider. Calling Explode on itself returns
            // immediately because hasTrigger is already set.
            Boomb b = item.GetComponent<Boomb>();
            if (b != null)
            {
                b.Explode();
            }

            Rigidbody2D rb2d = item.GetComponent<Rigidbody2D>();
            if (rb2d != null && item.transform != this.transform)
            {
                Vector2 dir = (item.transform.position - transform.position).normalized;
                // The force is effectPower × 30 along the unit direction from the bomb. With the
                // default 5000 that is 150000, applied at the bomb's position.
                rb2d.AddForceAtPosition(dir * effectPower * 30, transform.position);
            }
        }

        GetComponent<SpriteRenderer>().enabled = false;
        GetComponent<Collider2D>().enabled = false;

        disappearCor = StartCoroutine(DelayDisappear());
        transform.GetChild(0).GetComponent<ParticleSystem>().Play();
        UnitySingleton<SoundManager>.Instance.PlaySound2D("炸弹", 1f);
    }


    IEnumerator DelayDisappear()
    {

        yield return new WaitForSeconds(1f);
        this.gameObject.SetActive(false);
    }
}

/*
 * Acts like a magnet on bodies inside this trigger. Bodies with the same tag are pushed away, and
 * bodies with the opposite CT tag or the Cube tag are pulled in, more weakly the farther they are.
 */
using UnityEngine;

public class CT : MonoBehaviour
{
    public const string ct_x = "CT_X";
    public const string ct_y = "CT_Y";
    public const string metal = "Metal";
    public const string cube = "Cube";
    bool isX = false;

    [SerializeField]
    public float force = 200;
    public float reduceFac = 100f;

    void Start()
    {
        // The tag is read once at start, so changing it later does not change which tag counts as
        // opposite.
        isX = tag == ct_x;
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        // Skips colliders that share this object's parent, so parts of one assembly do not act on
        // each other.
        if (collision.transform.parent == this.transform.parent) return;
        if(collision.CompareTag(tag))
        {
            Vector2 backForce = collision.transform.position - transform.position;
            // With the defaults, distance 1 gives 200-100=100, capped to 20; distance 1.9 gives
            // 10; 2 or more gives 0. The force also grows with the unnormalized offset it
            // multiplies.
            float forceValue = Mathf.Clamp((-reduceFac * backForce.magnitude + force), 0, 20f);
            collision.attachedRigidbody.AddForceAtPosition(backForce * forceValue, collision.transform.position);
        }
        else if (collision.CompareTag(isX ? ct_y : ct_x) || collision.CompareTag(cube))
        {
            Vector2 backForce = transform.position - collision.transform.position;
            float forceValue = Mathf.Clamp((-reduceFac * backForce.magnitude + force), 0, 20f);
            collision.attachedRigidbody.AddForceAtPosition(backForce * forceValue, collision.transform.position);
        }
    }
}

/*
 * Records the object's starting position, fills any unset references with its own transform and
 * Rigidbody2D, and clears the body's linear velocity on every physics step.
 */
using UnityEngine;

public class PlankJoint : MonoBehaviour
{
    public Transform t;
    public Rigidbody2D rb2d;

    public Vector3 rawV;
    // Start is called before the first frame update
    void Start()
    {
        rawV = transform.position;
        if(t == null)
        {
            t = this.transform;
        }

        if(rb2d == null)
        {
            rb2d = GetComponent<Rigidbody2D>();
        }
    }

    private void FixedUpdate()
    {
        // Only linear velocity is cleared, and angular velocity is left unchanged.
        rb2d.velocity = Vector2.zero;
    }

    void Update()
    {
    }
}

/*
 * Moves a cloud left at speed × 0.05 units per second and, once its local x drops below -11, puts
 * it back at x = 11 with a random height from -5 to 4.
 */
using UnityEngine;

public class BackGround_CloudMove : MonoBehaviour
{
    public float speed = 10;
    // Update is called once per frame
    void Update()
    {
        transform.Translate(-speed *0.05f * Time.deltaTime, 0, 0);

        if(transform.localPosition.x < -11)
        {
            transform.localPosition = new Vector3(11, Random.Range(-5, 5), transform.localPosition.z);
        }
    }
}

/*
 * Draws a blue editor box outlining this orthographic camera's view, sized for 16:9; size 5 gives
 * about 17.8 by 10.
 */
using UnityEngine;


public class FirstShowCamTime : MonoBehaviour
{
    public float moveTime = 1f;
    public float stayTime = 1f;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(transform.position, new Vector3(2 * GetComponent<Camera>().orthographicSize * (16f / 9f), 2 * GetComponent<Camera>().orthographicSize, 1));
    }

    void Awake() { }
}

/*
 * Declares an empty gizmo hook, so the component draws nothing.
 */
using UnityEngine;


public class CameraSizeShow : MonoBehaviour
{
    private void OnDrawGizmos()
    {
    }

}

/*
 * Scores objects passing into a ring. Entering colliders are checked in the ring's local space,
 * and only those above its local origin count. A Cube tells LevelCtr to add a cube and then moves
 * into the ring. A Car moves into the circle.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using Game;
using UnityEngine;
public class CircleRing : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // A local y greater than 0 means the entering object's center is on the ring's upward side
        // when it touches the trigger.
        Vector3 newPos = transform.InverseTransformPoint(collision.transform.position);

        if (newPos.y > 0 && collision.tag == "Cube")
        {
            //管理器添加数据：
            LevelCtr.instance.PushCube();
            //自身消失：
            collision.GetComponent<Cube>().OnInRing(transform.position);
        }
        else if (newPos.y > 0 && collision.tag == "Car")
        {
            Debug.Log("Car");
            //自身消失：
            collision.GetComponent<Car>().OnInCircle(transform.position);
        }
        else if (collision.tag == "Plank")
        {
        }
    }

}

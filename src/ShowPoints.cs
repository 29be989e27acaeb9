/*
 * Debug helper: each frame draws a red line from this object to the point of its Collider2D bounds
 * closest to the world origin, visible in the Scene view.
 */
using UnityEngine;

/// <summary>
/// 测试使用，显示连接边界线的线条
/// </summary>
public class ShowPoints : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        Debug.DrawLine(transform.position, GetComponent<Collider2D>().bounds.ClosestPoint(Vector3.zero), Color.red);
    }
}

public class C1
{
    public S1 _s;
    public S1 s { get { return _s; } set { _s = value; } }
    public C1()
    {
        _s = new S1(1f);
    }
}

/// <summary>
/// A struct holding a reference to SValue, so copies of one S1 share the same value once it exists;
/// a default S1 creates its SValue on first access, where f1 starts at -1.
/// </summary>
public struct S1
{
    SValue _f1;
    public float f1 { get { if (_f1 == null) { _f1 = new SValue(); } return _f1.f1; } set { if (_f1 == null) { _f1 = new SValue(); } _f1.f1 = value; } }
    public S1(float f)
    {
        _f1 = new SValue();
        _f1.f1 = f;
    }
}

public class SValue
{
    public float f1 = -1;
}

/*
 * Vec3 and Vec2 hold plain float fields copied from Unity vectors and convert back, one at a time
 * or as lists. The item data classes use them to store positions, anchors, sizes and points. Vec3
 * copies values exactly, while every Vec2 constructor truncates each coordinate toward zero to two
 * decimals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region CBvec3
public struct Vec3
{
    public float x;
    public float y;
    public float z;

    public Vec3(float _x, float _y, float _z)
    {
        x = _x;
        y = _y;
        z = _z;
    }

    public Vec3(Vector3 v)
    {
        x = v.x;
        y = v.y;
        z = v.z;
    }

    /// <summary>
    /// Z becomes 0, and the Vec2 values, already truncated, carry over unchanged.
    /// </summary>
    public Vec3(Vec2 v)
    {
        x = v.x;
        y = v.y;
        z = 0;
    }

    public Vector3 ToVector3()
    {
        return new Vector3(x, y, z);
    }

    public static Vector3 ToVector3(Vec3 v)
    {
        return new Vector3(v.x, v.y, v.z);
    }

    public static List<Vec3> FromArray(IEnumerable<Vector3> v3)
    {
        var itor = v3.GetEnumerator();
        var vec3 = new List<Vec3>();
        while (itor.MoveNext())
        {
            vec3.Add(new Vec3(itor.Current));
        }
        return vec3;
    }

    public static List<Vector3> ToVector3Array(IEnumerable<Vec3> v3)
    {
        var itor = v3.GetEnumerator();
        var vec3 = new List<Vector3>();
        while (itor.MoveNext())
        {
            vec3.Add(ToVector3(itor.Current));
        }
        return vec3;
    }

    /// <summary>
    /// Joins the components with commas, using the current culture's number format.
    /// </summary>
    public override string ToString()
    {
        return x + "," + y + "," + z;
    }
}
#endregion

#region CBvec2
public struct Vec2
{
    public float x;
    public float y;

    public Vec2(float _x,float _y)
    {
        // 3.14159 becomes 314.159, truncated to 314, giving 3.14; -0.456 gives -0.45, not -0.46.
        // The float converts to decimal with at most seven significant digits, and NaN, infinity
        // or a hundredfold value outside int range throws OverflowException.
        x = (int)((decimal)_x * 100) / 100f;
        y = (int)((decimal)_y * 100) / 100f;
    }

    public Vec2(Vector2 v)
    {
        x = (int)((decimal)v.x * 100) / 100f;
        y = (int)((decimal)v.y * 100) / 100f;
    }

    /// <summary>
    /// Only x and y are kept, truncated the same way.
    /// </summary>
    public Vec2(Vector3 v)
    {
        x = (int)((decimal)v.x * 100) / 100f;
        y = (int)((decimal)v.y * 100) / 100f;
    }

    public Vector2 ToVector2()
    {
        return new Vector2(x, y);
    }

    public static Vector2 ToVector2(Vec2 v)
    {
        return new Vector2(v.x, v.y);
    }

    public static Vector3 ToVector3(Vec2 v)
    {
        return new Vector3(v.x, v.y,0);
    }

    /// <summary>
    /// Each element passes through a Vec2 constructor, so lists are truncated too; an empty input
    /// gives an empty list.
    /// </summary>
    public static List<Vec2> FromArray(IEnumerable<Vector2> v2)
    {
        var itor = v2.GetEnumerator();
        var vec2 = new List<Vec2>();
        while (itor.MoveNext())
        {
            vec2.Add(new Vec2(itor.Current));
        }
        return vec2;
    }

    public static List<Vec2> FromArray(IEnumerable<Vector3> v3)
    {
        var itor = v3.GetEnumerator();
        var vec2 = new List<Vec2>();
        while (itor.MoveNext())
        {
            vec2.Add(new Vec2(itor.Current));
        }
        return vec2;
    }

    public static List<Vector2> ToVector2Array(IEnumerable<Vec2> v2)
    {
        var itor = v2.GetEnumerator();
        var vec2 = new List<Vector2>();
        while (itor.MoveNext())
        {
            vec2.Add(ToVector2(itor.Current));
        }
        return vec2;
    }

    public static List<Vector3> ToVector3Array(IEnumerable<Vec2> v2)
    {
        var itor = v2.GetEnumerator();
        var vec2 = new List<Vector3>();
        while (itor.MoveNext())
        {
            vec2.Add(ToVector3(itor.Current));
        }
        return vec2;
    }

    public override string ToString()
    {
        return x + "," + y;
    }
}
#endregion

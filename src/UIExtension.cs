/*
 * Return an existing component of type T, or add one when none is found, so callers always get one
 * back.
 */
using UnityEngine;

public static class UIExtension
{
    /// <summary>
    /// 获取或者添加一个UI元素
    /// </summary>
    public static T GetOrAddComponent<T>(this Component c) where T : Component
    {
        // Looks on the GameObject that the given component belongs to, and adds to that same
        // object.
        T t = c.GetComponent<T>();
        if (t == null)
            t = c.gameObject.AddComponent<T>();
        return t;
    }

    /// <summary>
    /// 获取或者添加一个UI元素
    /// </summary>
    public static T GetOrAddComponent<T>(this GameObject o) where T : Component
    {
        T t = o.GetComponent<T>();
        if (t == null)
            t = o.AddComponent<T>();
        return t;
    }
}

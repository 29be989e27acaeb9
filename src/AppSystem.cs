/*
 * Keeps one shared instance per system type in a static dictionary, seeded by Init with a
 * LevelSystem and filled lazily by GetSystem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AppSystem
{
    private static Dictionary<Type, BaseSystem> baseUISystems = new Dictionary<Type, BaseSystem>();
    
    public static void Init()
    {
        // Run Init once, before any GetSystem<LevelSystem>() call, because Add throws if the key
        // is already present.
        baseUISystems.Add(typeof(LevelSystem), new LevelSystem());
    }


    public static T GetSystem<T>() where T : BaseSystem, new()
    {
        BaseSystem system = null;

        if (baseUISystems.TryGetValue(typeof(T), out system))
        {
            return system as T;
        }

        Debug.Log("AppSystem is Not Init");
        T _system = new T();
        baseUISystems.Add(typeof(T), _system);
        return _system;
    }
}

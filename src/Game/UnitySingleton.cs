/*
 * Gives a MonoBehaviour subclass one shared static instance, which is found in the scene, created
 * on a new GameObject, or claimed by the first Awake. Init runs OnInit at most once per object.
 * OnDestroy resets both the reference and the guard, so a later Instance call finds or builds a
 * fresh one.
 */
using System;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 基于javascript的单例模式的简单实现。
    /// MonoBehaviour派生的单例类。
    /// </summary>
    public abstract class UnitySingleton<T> : MonoBehaviour where T : UnitySingleton<T>
    {
        static T _instance;
        bool _IsSingletonInit = false;

        protected abstract void OnInit();

        protected UnitySingleton() { }

        /// <summary>
        /// 这个就会自动去创建
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(T)) as T;
                    if (_instance == null)
                    {
                        GameObject newObj = new GameObject(string.Format("[{0}]", typeof(T).Name));
                        // AddComponent runs Awake before returning, and Awake still sees _instance
                        // as null, so it claims the component and calls Init; this branch needs no
                        // Init call of its own.
                        _instance = newObj.AddComponent<T>();
                    }
                    else
                    {
                        // Found objects are initialised here; the flag in Init keeps OnInit from
                        // running twice.
                        _instance.Init();
                    }
                }

                return _instance;                
            }
        }

        /// <summary>
        /// 这个不会自动去创建
        /// </summary>
        public static T InstanceNotAutoCreate { get { return _instance; } }

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
                Init();
            }

            DontDestroyOnLoad(this.transform);
        }

        //Attention: If instance Object be created when the application is shuting down,
        // System will be created a new one
        protected virtual void OnDestroy()
        {
            _IsSingletonInit = false;
            _instance = null;
        }

        public void Init()
        {
            if (!_IsSingletonInit)
            {
                _IsSingletonInit = true;
                OnInit();
            }
        }
    }
}

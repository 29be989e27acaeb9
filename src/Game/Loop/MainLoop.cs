/*
 * Runs actions handed in from any thread on Unity's main thread, one batch per frame. A single
 * component lives on a hidden GameObject that survives scene loads, and the static accessor finds
 * or creates it on first use. DispatchMainQueue adds an action to a shared list under a lock. Each
 * Update runs every listed action in order and then empties the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Loop
{
    public class MainLoop : MonoBehaviour
    {
        /// <summary>
        /// The one component shared by all callers, set either by Awake or by Init.
        /// </summary>
        private static MainLoop m_Instance = null;
        private static readonly object m_AsyncLock_Instance = new object();

        private List<Action> m_FuncList = new List<Action>();
        private static readonly object m_AsyncLock_FuncList = new object();

        /// <summary>
        /// The lock is taken only while no instance exists, and Init checks for null again inside
        /// it, so two racing callers cannot both create a host.
        /// </summary>
        public static MainLoop instance { get { if (m_Instance == null) { lock (m_AsyncLock_Instance) { Init(); } } return m_Instance; } }

        private void Awake()
        {
            // Keeps the host alive across scene loads so queued actions still run after a scene
            // change.
            GameObject.DontDestroyOnLoad(this.gameObject);
            m_Instance = this;
        }

        private void Update()
        {
            // The lock is held while the actions run, so other threads that enqueue wait until the
            // pass ends. An action that enqueues on this same thread re-enters the lock, and
            // because the loop rereads Count, the new action runs in this same pass before Clear.
            lock (m_AsyncLock_FuncList)
            {
                if (m_FuncList.Count > 0)
                {
                    for (int i = 0; i < m_FuncList.Count; i++)
                    {
                        var action = m_FuncList[i];
                        if (action != null)
                        {
                            action();
                        }
                    }
                    m_FuncList.Clear();
                }
            }
        }

        /// <summary>
        /// 添加执行
        /// </summary>
        /// <param name="action"></param>
        private void Enqueue(Action action)
        {
            if (action != null)
            {
                lock (m_AsyncLock_FuncList)
                {
                    m_FuncList.Add(action);
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public static void Init()
        {
            if (m_Instance == null)
            {
                // Reuses a MainLoop already in the scene before creating a new host.
                m_Instance = FindObjectOfType(typeof(MainLoop)) as MainLoop;
                if (m_Instance == null)
                {
                    var go = new UnityEngine.GameObject("[MainLoop]");
                    go.hideFlags = HideFlags.HideInHierarchy;
                    m_Instance = go.AddComponent<MainLoop>();
                }
            }
        }


        /// <summary>
        /// 添加执行
        /// </summary>
        /// <param name="action"></param>
        public static void DispatchMainQueue(Action action)
        {
            // Going through the instance property creates the host on first dispatch if needed.
            instance.Enqueue(action);
        }

    }
}

/*
 * Keeps instances of one GameObject prefab in an idle list and an in-use list; Count adds the two.
 * Alloc instantiates inactive copies under the idle parent. Pop moves the oldest idle copy to
 * in-use and activates it, first growing the pool by the increase count when no copy is idle. Push
 * and PushAll deactivate returned copies and reparent them under the idle parent. Clear destroys
 * every instance in both lists and can also destroy the idle parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.ObjPool.Core
{
    public class ObjectPool
    {
        public int Count { get { return m_IdleList.Count + m_UsingList.Count; } }

        private GameObject m_Prefab;
        private int m_IncreaseCount;
        private int m_MaxCount;    //zero = no limit
        private Transform m_IdleParent;

        private List<GameObject> m_IdleList = new List<GameObject>();
        private List<GameObject> m_UsingList = new List<GameObject>();



        public ObjectPool(GameObject prefab, int increaseCount, Transform idleParent = null, int maxCount = 0)
        {
            m_Prefab = prefab;
            // A zero or negative increase count becomes 0, and then Pop never grows the pool.
            m_IncreaseCount = increaseCount > 0 ? increaseCount : 0;
            m_IdleParent = idleParent;
            // Zero and negative limits both become 0, the no-limit value. ObjPoolManager passes -1
            // here.
            m_MaxCount = maxCount > 0 ? maxCount : 0;
        }

        public void Alloc(int allocCount)
        {
            if (m_MaxCount > 0)
            {
                var curCount = Count;
                if (curCount >= m_MaxCount) return;

                if (curCount + allocCount > m_MaxCount)
                {
                    // The request is cut so the total never passes the limit. With max 10 and 8
                    // instances, a request for 5 creates 2.
                    allocCount = m_MaxCount - curCount;
                }
            }

            // A zero or negative allocCount creates nothing.
            for (int i = 0; i < allocCount; i++)
            {
                var newOne = GameObject.Instantiate(m_Prefab);
                if (newOne != null)
                {
                    // Passing false keeps the prefab's local transform values under the new
                    // parent. A null idle parent puts the copy at the scene root.
                    newOne.transform.SetParent(m_IdleParent, false);
                    newOne.SetActive(false);    //deactivate obj

                    m_IdleList.Add(newOne);
                }
            }
        }

        public GameObject Pop()
        {
            if (m_IdleList.Count == 0)
            {
                if (m_IncreaseCount > 0)
                {
                    Alloc(m_IncreaseCount); //alloc; increase pool size
                }
            }

            if (m_IdleList.Count > 0)
            {
                // Index 0 holds the longest-idle object, because Alloc, Push and PushAll all
                // append to the end of the list.
                var obj = m_IdleList[0];

                m_UsingList.Add(obj);     //add to using array
                m_IdleList.Remove(obj);   //removed from idle array

                obj.SetActive(true); //activate obj

                return obj;
            }

            // Pop returns null when nothing is idle and the pool can't grow, either because growth
            // is disabled or because the max count is reached.
            return null;
        }

        public bool Push(GameObject obj)
        {
            if (obj != null)
            {
                // Only objects that are currently handed out are accepted. A foreign object, or a
                // second push of the same object, returns false.
                if (m_UsingList.Exists(x => x == obj))
                {
                    obj.SetActive(false);   //deactivate Obj
                    obj.transform.SetParent(m_IdleParent, false);

                    m_IdleList.Add(obj);    //add to idle array
                    m_UsingList.Remove(obj);    //remove from using array

                    return true;
                }
            }

            return false;
        }

        public void PushAll(Action<GameObject> onBeforePush = null)
        {
            if (m_UsingList.Count > 0)
            {
                // The loop runs backwards so that RemoveAt doesn't shift entries it has yet to
                // visit. onBeforePush sees each object while it is still active.
                for (int i = m_UsingList.Count - 1; i >= 0; i--)
                {
                    var obj = m_UsingList[i];
                    if (onBeforePush != null) onBeforePush(obj);
                    obj.SetActive(false);   //deactivate Obj
                    obj.transform.SetParent(m_IdleParent, false);

                    m_IdleList.Add(obj);    //add to idle array
                    m_UsingList.RemoveAt(i);     //remove from using array
                }
            }
        }

        public void Clear(bool deleteHolderObject = false)
        {
            //Destroy all items that stored in the pool.
            for (int i = 0; i < m_IdleList.Count; i++)
            {
                var obj = m_IdleList[i];
                // Unity's overloaded null check skips instances that were already destroyed
                // elsewhere.
                if (obj != null)
                {
                    GameObject.DestroyImmediate(obj);
                }
            }

            for (int i = 0; i < m_UsingList.Count; i++)
            {
                var obj = m_UsingList[i];
                if (obj != null)
                {
                    GameObject.DestroyImmediate(obj);
                }
            }

            //Clear list.
            m_IdleList.Clear();
            m_UsingList.Clear();

            //Delete holder GameObject.
            if (deleteHolderObject && m_IdleParent != null)
            {
                GameObject.DestroyImmediate(m_IdleParent.gameObject);
            }
        }

    }
}

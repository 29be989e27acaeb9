/*
 * Uses the same idle/in-use scheme as the GameObject pool, but each entry is the T component found
 * on the instance, so the pool can notify it. Pop calls OnSpawn before it activates the attached
 * GameObject. Push and PushAll call OnUnspawn, deactivate the object, reset its position, rotation
 * and scale, and reparent it under the idle parent. Clear destroys the attached GameObjects, not
 * just the components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.ObjPool.Core
{
    public class ObjectPool<T> where T : class, IPoolObject
    {
        public int Count { get { return m_IdleList.Count + m_UsingList.Count; } }

        private GameObject m_Prefab;
        private int m_IncreaseCount;
        private int m_MaxCount;    //zero = no limit
        private Transform m_IdleParent;

        private List<T> m_IdleList = new List<T>();
        private List<T> m_UsingList = new List<T>();



        public ObjectPool(GameObject prefab, int increaseCount, Transform idleParent = null, int maxCount = 0)
        {
            m_Prefab = prefab;
            m_IncreaseCount = increaseCount > 0 ? increaseCount : 0;
            m_IdleParent = idleParent;
            // A zero or negative maxCount means no limit. PoolManager passes the prefab
            // component's MaxCountInPool here.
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
                    // For example, with max 5 and 3 instances, a request for 4 is cut to 2.
                    allocCount = m_MaxCount - curCount;
                }
            }

            for (int i = 0; i < allocCount; i++)
            {
                var newOne = GameObject.Instantiate(m_Prefab);
                if (newOne != null)
                {
                    newOne.transform.SetParent(m_IdleParent, false);
                    newOne.SetActive(false);    //deactivate obj

                    // Every instance must carry T. If it is missing, the instance is destroyed
                    // and this throws.
                    var newComp = newOne.GetComponent<T>();
                    if (newComp == null)
                    {
                        GameObject.DestroyImmediate(newOne);
                        throw new System.Exception(string.Format("ObjectPool<{0}> : Alloc() : T is null! T = {0}", typeof(T).Name));
                    }

                    // The list stores the component, so Pop and Push reach the GameObject through
                    // AttachedGameObject.
                    m_IdleList.Add(newComp);
                }
            }
        }

        public T Pop()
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
                // Index 0 is the longest-idle entry, because Alloc, Push and PushAll all append to
                // the end.
                var obj = m_IdleList[0];

                m_UsingList.Add(obj);     //add to using array
                m_IdleList.Remove(obj);   //removed from idle array

                // OnSpawn runs while the object is still inactive, before SetActive(true).
                obj.OnSpawn();  //on spawn
                obj.AttachedGameObject.SetActive(true); //activate obj

                return obj;
            }

            return null;
        }

        public bool Push(T obj)
        {
            if (obj != null)
            {
                // Anything not currently handed out is rejected, including a second push of the
                // same object.
                if (m_UsingList.Exists(x => x == obj))
                {
                    obj.OnUnspawn();    //on unspawn
                    obj.AttachedGameObject.SetActive(false);   //deactivate Obj
                    obj.AttachedGameObject.transform.position = Vector3.zero;
                    obj.AttachedGameObject.transform.rotation = Quaternion.identity;
                    // Scale is taken from the prefab, so each reuse starts at the prefab's size,
                    // not at a size changed while the object was in use.
                    obj.AttachedGameObject.transform.localScale = m_Prefab.transform.localScale;
                    obj.AttachedGameObject.transform.SetParent(m_IdleParent, false);

                    m_IdleList.Add(obj);    //add to idle array
                    m_UsingList.Remove(obj);    //remove from using array

                    return true;
                }
            }

            return false;
        }

        public void PushAll(Action<T> onBeforePush = null)
        {
            if (m_UsingList.Count > 0)
            {
                // The loop starts at the end so that removing entries leaves the earlier indices
                // valid. onBeforePush runs before OnUnspawn and before deactivation.
                for (int i = m_UsingList.Count - 1; i >= 0; i--)
                {
                    var obj = m_UsingList[i];
                    if (onBeforePush != null) onBeforePush(obj);
                    obj.OnUnspawn();    //on unspawn
                    obj.AttachedGameObject.SetActive(false);   //deactivate Obj
                    obj.AttachedGameObject.transform.position = Vector3.zero;
                    obj.AttachedGameObject.transform.rotation = Quaternion.identity;
                    obj.AttachedGameObject.transform.localScale = m_Prefab.transform.localScale;
                    obj.AttachedGameObject.transform.SetParent(m_IdleParent, false);

                    m_IdleList.Add(obj);    //add to idle array
                    m_UsingList.Remove(obj);     //remove from using array
                }
            }
        }

        public void Clear(bool deleteHolderObject = false)
        {
            //Destroy all items that stored in the pool.
            for (int i = 0; i < m_IdleList.Count; i++)
            {
                var obj = m_IdleList[i];
                if (obj != null)
                {
                    // The whole instance is destroyed, not just the pooled component.
                    GameObject.DestroyImmediate(obj.AttachedGameObject);
                }
            }

            for (int i = 0; i < m_UsingList.Count; i++)
            {
                var obj = m_UsingList[i];
                if (obj != null)
                {
                    GameObject.DestroyImmediate(obj.AttachedGameObject);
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

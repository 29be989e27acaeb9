/*
 * Keeps one object pool per prefab for a window, keyed by the prefab object's hash code, with each
 * pool parented under a holder created beneath the window. TakeOut and PreInitPool create a pool
 * the first time a prefab is used. TakeOut stamps each popped object with its pool id and a
 * PutBack delegate so the object can return itself later. PutBack and PutBackAll hand objects back
 * and clear that delegate, and Clear drops every pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.ObjPool;
using Game.ObjPool.Core;

namespace Game.UI.Core
{
    public class UIPoolSet
    {
        GameObject m_PoolsHolder;
        /// <summary>
        /// Keys come from GeneratePoolId, which uses the prefab object's GetHashCode, so the same
        /// loaded prefab maps to one pool.
        /// </summary>
        Dictionary<int, ObjectPool<IPoolObject>> m_PoolsDic = new Dictionary<int, ObjectPool<IPoolObject>>();//利用预设的名字的hash值，实现字典映射

        public UIPoolSet(BaseWindow window)
        {
            m_PoolsHolder = new GameObject("[UIPoolSet]");
            // worldPositionStays false keeps the holder's local transform at its defaults under
            // the window.
            m_PoolsHolder.transform.SetParent(window.transform, false);
        }

        /// <summary>
        /// clear all pool
        /// </summary>
        public void Clear()
        {
            foreach (var pool in m_PoolsDic)
            {
                pool.Value.Clear(true);//IPoolObject will destroy

            }
            // With the dictionary empty, the next TakeOut or PreInitPool builds fresh pools.
            m_PoolsDic.Clear();
        }

        /// <summary>
        /// pre init a pool
        /// 确保该pool物体大致数量是足够的
        /// </summary>
        public void PreInitPool(string prefabPath)
        {
            var prefab = LoadPrefab(prefabPath);
            PreInitPool(prefab);
        }

        public void PreInitPool(GameObject prefab)
        {
            if (prefab != null)
            {
                int poolId = GeneratePoolId(prefab);
                var pool = GetPool(poolId);
                // An existing pool is left as it is; only a newly created pool is filled with
                // PreInitCountInPool objects.
                if (pool == null)
                {
                    CreateNewPool(poolId, prefab, true);
                }
            }
        }

        /// <summary>
        /// take out a Ipool object from pool
        /// turn obj active true
        /// 从pool拿出来一个物体，并激活
        /// </summary>
        public IPoolObject TakeOut(string prefabPath)
        {
            var prefab = LoadPrefab(prefabPath);
            return TakeOut(prefab);
        }

        public IPoolObject TakeOut(GameObject prefab)
        {
            if (prefab != null)
            {
                int poolId = GeneratePoolId(prefab);
                var pool = GetPool(poolId);
                if (pool == null)
                {
                    // Pools created here start without preallocation; a prefab without an
                    // IPoolObject component yields a null pool, and TakeOut then returns null.
                    pool = CreateNewPool(poolId, prefab, false);
                }
                if (pool != null)
                {
                    var obj = pool.Pop();//the object will be active in pool!!!
                    if (obj == null) return null;
                    if (obj.poolContext == null)
                    {
                        obj.poolContext = new PoolContext();
                    }
                    obj.poolContext.poolId = poolId;
                    // The delegate is set here and cleared by a successful PutBack, so it is only
                    // present while the object is taken out.
                    obj.poolContext.putback = PutBack;
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// put back to pool
        /// 物体归还池子
        /// </summary>
        public bool PutBack(IPoolObject obj)
        {
            if (obj != null && obj.poolContext != null)
            {
                var pool = GetPool(obj.poolContext.poolId);
                if (pool != null && pool.Push(obj))
                {
                    obj.poolContext.putback = null;
                    return true;
                }
            }
            // Returns false for a null object, an object with no context, a pool id no longer in
            // the dictionary, or a Push that refuses the object.
            return false;
        }

        /// <summary>
        /// push all obj
        /// 归还池子所有物体
        /// </summary>
        public void PutBackAll()
        {
            foreach (var v in m_PoolsDic)
            {
                v.Value.PushAll((obj) =>
                {
                    if (obj.poolContext != null)
                    {
                        obj.poolContext.putback = null;
                    }
                });
            }
        }

        ObjectPool<IPoolObject> GetPool(int poolId)
        {
            ObjectPool<IPoolObject> pool = null;
            bool has = m_PoolsDic.TryGetValue(poolId, out pool);
            if (has)
            {
                if (pool != null)
                {
                    return pool;
                }
                else
                {
                    // A key holding null is removed, so a following CreateNewPool can Add under
                    // that id without a duplicate-key exception.
                    m_PoolsDic.Remove(poolId);
                }
            }
            return null;
        }

        ObjectPool<IPoolObject> CreateNewPool(int poolId, GameObject prefab, bool preInit)
        {
            if (prefab == null)
            {
                Debug.Log(string.Format("UIPoolSet : CreateNewPool() : prefab is null!"));
                return null;
            }
            var ipoolScript = prefab.GetComponent<IPoolObject>();
            if (ipoolScript == null)
            {
                Debug.Log(string.Format("UIPoolSet : CreateNewPool() : IPoolObject script is null! prefab = {0}", prefab));
                return null;
            }

            var hold = new GameObject("pool_" + prefab.name);
            hold.transform.parent = m_PoolsHolder.transform;
            var pool = new ObjectPool<IPoolObject>(prefab, ipoolScript.IncreaseCountInPool, hold.transform, ipoolScript.MaxCountInPool);
            if (preInit)
            {
                pool.Alloc(ipoolScript.PreInitCountInPool);
            }
            // Dictionary.Add throws on an existing key; callers only get here after GetPool
            // returned null, which guarantees the id is absent.
            m_PoolsDic.Add(poolId, pool);
            return pool;
        }

        int GeneratePoolId(object obj)
        {
            if (obj == null)
            {
                // The public methods check the prefab for null before calling, so they never reach
                // this throw.
                throw new Exception("UIPoolSet : GeneratePoolId() : obj == null!");
            }
            return obj.GetHashCode();
        }

        GameObject LoadPrefab(string prefabPath)
        {
            // Whatever the ResourceManager returns is passed on; a null result makes TakeOut
            // return null and makes PreInitPool do nothing.
            return UnitySingleton<ResourceManager>.Instance.Load<GameObject>(prefabPath);
        }
    }
}

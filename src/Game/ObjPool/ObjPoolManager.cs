/*
 * Maps prefab names to GameObject pools, and hands out or takes back pooled instances. TakeOut
 * finds the pool by prefab name, creates one lazily when it is missing, and pops from it. PutBack
 * takes the name from the object, strips the clone suffix, and pushes to the matching pool. Each
 * pool gets its own holder object under a shared root that is found or created in OnInit. Clear
 * empties and destroys every pool.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Game.ObjPool
{
    public class ObjPoolManager : UnitySingleton<ObjPoolManager>
    {
        /// <summary>
        /// This static root holds every pool_&lt;name&gt; holder. An object already named
        /// [ObjPools] in the scene is reused as the root.
        /// </summary>
        private static GameObject m_PoolsHolder = null;
        private Dictionary<string, Core.ObjectPool> m_PoolDic = new Dictionary<string, Core.ObjectPool>();

        #region Function

        protected override void OnInit()
        {
            m_PoolsHolder = GameObject.Find("[ObjPools]");
            if (m_PoolsHolder == null)
            {
                m_PoolsHolder = new GameObject("[ObjPools]");
            }

            gameObject.hideFlags = HideFlags.HideInHierarchy;
        }

        public void Clear()
        {
            foreach (var pair in m_PoolDic)
            {
                pair.Value.Clear();
            }
            m_PoolDic.Clear();
        }

        public void PreInitPool(string prefabPath, int initCount)
        {
            // The prefab loads through ResourceManager. A failed load gives null, and the overload
            // below then returns without creating a pool.
            var prefab = LoadPrefab(prefabPath);
            PreInitPool(prefab, initCount);
        }

        public void PreInitPool(GameObject prefab, int initCount)
        {
            if (prefab == null)
                return;

            var targetPool = GetPool(prefab.name);
            // An existing pool is left as it is, so initCount is ignored once the pool exists.
            if (targetPool == null)
            {
                CreateNewPool(prefab, true, initCount);
            }
        }

        #region ObjList

        public GameObject TakeOut(string prefabPath)
        {
            var prefab = LoadPrefab(prefabPath);
            return TakeOut(prefab);
        }

        public GameObject TakeOut(GameObject prefab)
        {
            if (prefab == null)
                return null;

            // Pools are keyed by prefab.name, so prefabs that share a name share one pool.
            var targetPool = GetPool(prefab.name);
            if (targetPool == null)
            {
                // A lazily created pool starts empty, and Pop then grows it one instance at a
                // time.
                targetPool = CreateNewPool(prefab, false);
            }

            if (targetPool != null)
            {
                return targetPool.Pop();
            }

            return null;
        }

        public bool PutBack(GameObject obj)
        {
            return PutBack(obj, null);
        }

        public bool PutBack(GameObject obj, string objName)
        {
            if (obj != null)
            {
                if (string.IsNullOrEmpty(objName))
                {
                    // The instance name is used as the fallback, and Instantiate sets it to the
                    // prefab name plus (Clone).
                    objName = obj.name;
                }

                //remove '(Clone)' if the name is generate by Object.Instantiated().
                if (objName.EndsWith("(Clone)"))
                {
                    // The 7-character suffix is removed, so "Bullet(Clone)" becomes "Bullet" and
                    // matches the pool key.
                    objName = objName.Remove(objName.Length - 7, 7);
                }


                var targetPool = GetPool(objName);
                if (targetPool != null)
                {
                    // Push returns false when the object is not currently checked out of that
                    // pool.
                    return targetPool.Push(obj);
                }
            }

            return false;
        }

        #endregion


        /// <summary>
        /// 获取对象池, 不存在则返回null
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        private Core.ObjectPool GetPool(string objectName)
        {
            if (!string.IsNullOrEmpty(objectName))
            {
                Core.ObjectPool pool = null;
                if (m_PoolDic.TryGetValue(objectName, out pool))
                {
                    if (pool != null)
                    {
                        return pool;
                    }
                    else
                    {
                        // A null entry is dropped so that CreateNewPool can Add a fresh pool under
                        // the same key without a duplicate-key exception.
                        m_PoolDic.Remove(objectName);   //release null pool
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 创建新的对象池
        /// </summary>
        /// <param name="prefab"></param>
        /// <param name="preInitCount">预加载数量</param>
        /// <param name="preInit">是否预初始化</param>
        /// <returns></returns>
        private Core.ObjectPool CreateNewPool(GameObject prefab, bool preInit, int preInitCount = 1)
        {
             if (prefab == null)
            {
                Debug.Log("ObjPoolManager : CreateNewPool() : prefab is null!");
                return null;
            }

            //create new pool
            var objPoolHolder = new GameObject("pool_" + prefab.name);
            objPoolHolder.transform.parent = m_PoolsHolder.transform;

            // The growth step is 1 and the max is -1, which the pool clamps to 0, meaning
            // unlimited.
            var pool = new Core.ObjectPool(prefab, 1, objPoolHolder.transform, -1);
            if (preInit)
            {
                pool.Alloc(preInitCount);
            }

            // Add throws if the name is already a key, so the public callers check GetPool before
            // creating a pool.
            m_PoolDic.Add(prefab.name, pool);

            return pool;
        }

        private GameObject LoadPrefab(string prefabPath)
        {
            return ResourceManager.Instance.Load<GameObject>(prefabPath);
        }
        #endregion
    }
}

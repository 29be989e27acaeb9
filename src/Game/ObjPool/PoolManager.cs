/*
 * Manages component-based pools keyed by an int id derived from the hash of the prefab path.
 * TakeOut finds or lazily creates the pool, pops an IPoolObject, and stamps its PoolContext with
 * the pool id and a PutBack callback, so the object can return itself. PutBack uses that id to
 * find the pool and clears the callback after a successful push. Pool sizes come from the
 * IPoolObject component on the prefab, and pool holders are parented under this manager's own
 * GameObject.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Game.ObjPool
{
    public class PoolManager : UnitySingleton<PoolManager>
    {
        private static GameObject m_PoolsHolder = null;
        private Dictionary<int, Core.ObjectPool<IPoolObject> > m_PoolsDic
            = new Dictionary<int, Core.ObjectPool<IPoolObject> >();

        #region Function

        protected override void OnInit()
        {
            // Holders become children of the singleton's own GameObject, so destroying that object
            // destroys them as well.
            m_PoolsHolder = gameObject;
        }

        public void Clear()
        {
            foreach (var pair in m_PoolsDic)
            {
                pair.Value.Clear();
            }
            m_PoolsDic.Clear();
        }

        public void PreInitPool(string prefabPath)
        {
            int poolId = GeneratePoolId(prefabPath);
            var targetPool = GetPool(poolId);
            if (targetPool == null)
            {
                // The pool is filled with the prefab component's PreInitCountInPool. Nothing
                // happens if the pool already exists.
                CreateNewPool(poolId, prefabPath, true);
            }
        }

        public IPoolObject TakeOut(string prefabPath)
        {
            int poolId = GeneratePoolId(prefabPath);

            var targetPool = GetPool(poolId);
            if (targetPool == null)
            {
                // CreateNewPool returns null when the prefab fails to load or has no IPoolObject
                // component.
                targetPool = CreateNewPool(poolId, prefabPath, false);
            }

            if (targetPool != null)
            {
                var obj = targetPool.Pop();
                if (obj == null) return null;
                // The context object is created once and reused on later take-outs of the same
                // object.
                if (obj.poolContext == null)
                {
                    obj.poolContext = new PoolContext();
                }
                obj.poolContext.poolId = poolId;
                // Setting the callback lets the object return itself through poolContext.putback
                // without a reference to the manager.
                obj.poolContext.putback = PutBack;
                return obj;
            }

            return null;
        }
        
        public bool PutBack(IPoolObject obj)
        {
            if (obj != null && obj.poolContext != null)
            {
                var targetPool = GetPool(obj.poolContext.poolId);
                // Push fails for objects that are not currently in use, and then putback stays
                // set.
                if (targetPool != null && targetPool.Push(obj))
                {
                    // The callback is cleared, so a returned object holds no live return callback
                    // until its next TakeOut.
                    obj.poolContext.putback = null;
                    return true;
                }
            }

            return false;
        }



        /// <summary>
        /// 获取对象池, 不存在则返回null
        /// </summary>
        /// <param name="poolId"></param>
        /// <returns></returns>
        private Core.ObjectPool<IPoolObject> GetPool(int poolId)
        {
            Core.ObjectPool<IPoolObject> pool = null;
            if (m_PoolsDic.TryGetValue(poolId, out pool))
            {
                if (pool != null)
                {
                    return pool;
                }
                else
                {
                    m_PoolsDic.Remove(poolId);   //release null pool
                }
            }

            return null;
        }

        /// <summary>
        /// 创建新的对象池
        /// </summary>
        /// <param name="poolId"></param>
        /// <param name="prefabPath"></param>
        /// <param name="preInit">是否预初始化</param>
        /// <returns></returns>
        private Core.ObjectPool<IPoolObject> CreateNewPool(int poolId, string prefabPath, bool preInit)
        {
            var prefab = LoadPrefab(prefabPath);

            if (prefab == null)
            {
                Debug.Log(string.Format("PoolManager : CreateNewPool() : prefab is null! prefabPath = {0}", prefabPath));
                return null;
            }

            // GetComponent with an interface type finds any component that implements IPoolObject.
            var poolObjScript = prefab.GetComponent<IPoolObject>();
            if (poolObjScript == null)
            {
                Debug.Log(string.Format("PoolManager : CreateNewPool() : IPoolObject script is null! prefabPath = {0}", prefabPath));
                return null;
            }


            //create new pool
            var objPoolHolder = new GameObject("pool_" + prefab.name);
            objPoolHolder.transform.parent = m_PoolsHolder.transform;

            // The growth step and max count come from the prefab's component. The pool turns
            // non-positive values into 0.
            var pool = new Core.ObjectPool<IPoolObject>(prefab, poolObjScript.IncreaseCountInPool, objPoolHolder.transform, poolObjScript.MaxCountInPool);
            if (preInit)
            {
                pool.Alloc(poolObjScript.PreInitCountInPool);
            }

            m_PoolsDic.Add(poolId, pool);

            return pool;
        }
        
        private int GeneratePoolId(string prefabPath)
        {
            if (prefabPath == null)
            {
                // A null path can't be hashed, so both creating and finding a pool need a non-null
                // path.
                throw new System.Exception("PoolManager : GeneratePoolId() : prefabPath == null!");
            }

            // Equal path strings give equal ids, so each path maps to one pool.
            return prefabPath.GetHashCode();
        }

        private GameObject LoadPrefab(string prefabPath)
        {
            return ResourceManager.Instance.Load<GameObject>(prefabPath);
        }
        #endregion
    }
}

/*
 * Static shortcuts that forward preload, pop and push calls to the name-keyed ObjPoolManager.
 */
using UnityEngine;

namespace Game
{
    public static class PoolHelper
    {
        public static void PreLoad(GameObject prefab, int count)
        {
            ObjPool.ObjPoolManager.Instance.PreInitPool(prefab, count);
        }

        public static void PreLoad(string prefabPath, int count)
        {
            ObjPool.ObjPoolManager.Instance.PreInitPool(prefabPath, count);
        }

        public static GameObject Pop(GameObject prefab)
        {
            return ObjPool.ObjPoolManager.Instance.TakeOut(prefab);
        }

        public static GameObject Pop(string prefabPath)
        {
            return ObjPool.ObjPoolManager.Instance.TakeOut(prefabPath);
        }

        public static bool Push(GameObject obj)
        {
            // Push uses InstanceNotAutoCreate, whereas Pop and PreLoad go through Instance. When
            // InstanceNotAutoCreate is null, nothing is pooled and false is returned.
            if (ObjPool.ObjPoolManager.InstanceNotAutoCreate != null)
            {
                return ObjPool.ObjPoolManager.InstanceNotAutoCreate.PutBack(obj);
            }

            return false;
        }
    }
}

/*
 * Holds the pool id and the return callback that PoolManager.TakeOut sets on each object it hands
 * out.
 */
using System;
using UnityEngine;

namespace Game.ObjPool
{
    public class PoolContext
    {
        public int poolId;
        public Func<IPoolObject, bool> putback;
    }
}

using UnityEngine;

namespace Game.ObjPool
{
    /// <summary>
    /// A pooled object's component. The prefab's component sets the pool's growth step, its cap
    /// (0 = no limit) and how many to preload.
    /// </summary>
    public interface IPoolObject
    {
        PoolContext poolContext { get; set; }

        GameObject AttachedGameObject { get; }

        int IncreaseCountInPool { get; }

        int MaxCountInPool { get; }

        int PreInitCountInPool { get; }

        /// <summary> Called when taken out, while the object is still inactive. </summary>
        void OnSpawn();

        /// <summary> Called when put back, before the object is deactivated. </summary>
        void OnUnspawn();
    }
}

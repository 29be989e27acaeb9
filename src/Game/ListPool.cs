/*
 * Gives each element type one shared pool of List<T> instances, which callers borrow with Pop and
 * return with Push.
 */
namespace Game
{
    public static class ListPool <T>
    {
        /// <summary>
        /// There is no pop action, but _OnRelease clears each list as it is pushed, so Pop returns
        /// an empty list whether it is new or reused.
        /// </summary>
        private static CSObjectPool<System.Collections.Generic.List<T>> m_Pools = new CSObjectPool<System.Collections.Generic.List<T>>(null, _OnRelease);

        public static System.Collections.Generic.List<T> Pop()
        {
            return m_Pools.Pop();
        }

        public static void Push(System.Collections.Generic.List<T> list)
        {
            m_Pools.Push(list);
        }

        private static void _OnRelease(System.Collections.Generic.List<T> x)
        {
            x.Clear();
        }
    }
}

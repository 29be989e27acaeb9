namespace Game
{
    /// <summary>
    /// 基于javascript的单例模式的简单实现。
    /// </summary>
    public abstract class Singleton<T>
        where T : Singleton<T>, new()
    {
        static T _instance = null;
        static object _lock = new object();

        /// <summary>
        /// Guards OnInit so it runs at most once per instance, even if Init is also called by hand.
        /// </summary>
        bool _IsSingletonInit = false;

        protected Singleton() { }

        /// <summary>
        /// 要注意的是这个方式如果找不到实现者，后面会自动创建一个
        /// 当然，也可以自己去new T()
        /// </summary>
        public static T Instance
        {
            get
            {
                // 验证空引用
                if (_instance == null)
                {
                    // 多线程安全，加锁往死里整！=。=
                    lock (_lock)
                    {
                        // 因为之前的空判断是在lock外面，可能同时会有好几个线程通过了空判断
                        // 所以lock后还要重新再判断一次
                        if (_instance == null)
                        {
                            T instance = new T();
                            // Init runs inside the lock and before the field is set, so other
                            // threads calling Instance wait until OnInit finishes.
                            instance.Init();
                            _instance = instance;
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 类似Unity中Singleton的Instance
        /// 这个方式，不会自动去创建
        /// </summary>
        public static T InstanceNotAutoCreate { get { return _instance; } }

        public void Init()
        {
            if (!_IsSingletonInit)
            {
                _IsSingletonInit = true;
                OnInit();
            }
        }

        protected virtual void OnInit() { }
    }
}

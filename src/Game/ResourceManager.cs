/*
 * Loads Unity assets by a Resources-style path and caches each loaded object by path in
 * m_AssetsDic. Synchronous Load checks the cache, then the asset bundle mapping through
 * GetFromAssetBundle, then Resources.Load. LoadAsync checks the cache, joins a request already
 * running for the same path through m_LoadingAssetDic, or starts an AssetLoadInfo coroutine on
 * this object; this path reads from Resources only. LoadMultiAsync runs several LoadAsync calls
 * through a MultiAssetLoader, which averages progress across paths and signals once every path has
 * reported back. Clear stops the coroutines, aborts pending loads and empties both dictionaries,
 * so callbacks for loads still in progress are never called.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.IO;
using System;
namespace Game
{

    public class ResourceManager : UnitySingleton<ResourceManager>
    {
        //加载过（已加载完成）的AssetObj存储字典（路径，实际对象）
        private Dictionary<string, UnityEngine.Object> m_AssetsDic = new Dictionary<string, UnityEngine.Object>();

        /// <summary>
        /// 正在加载的Asset信息记录表（路径，加载信息类）
        /// 目的：防止请求同一个资源且异步加载没有加载完成时再次加载，异步加载结束后会将对应的信息从该字典删除
        /// </summary>
        private Dictionary<string, AssetLoadInfo> m_LoadingAssetDic = new Dictionary<string, AssetLoadInfo>();

        #region 辅助类

        //资源的加载信息（路径、是否完成、进度）
        private class AssetLoadInfo
        {
            private string m_Path;
            private Type m_Type;
            /// <summary>
            /// Holds the result once a load completes. Running LoadAssetAsync again on the same
            /// instance returns it without a new request.
            /// </summary>
            private UnityEngine.Object m_Asset;
            private float m_LoadProgress;
            /// <summary>
            /// Set by Abort. The loading loops check it each frame; once it is set they exit
            /// without storing the asset or calling m_OnFinish.
            /// </summary>
            private bool m_IsAbort;
            /// <summary>
            /// A multicast delegate: AddCallback appends to it, so every caller that joined this
            /// path is notified, in the order they joined.
            /// </summary>
            private Action<UnityEngine.Object> m_OnFinish;
            private Action<float> m_OnProgress;

            public AssetLoadInfo(string path, Type type)
            {
                m_Path = path;
                m_Type = type;
            }

            ~AssetLoadInfo()
            {
                m_OnFinish = null;
                m_OnProgress = null;
                m_Asset = null;
            }

            /// <summary>
            /// 增加回调函数
            /// </summary>
            /// <param name="onFinish"></param>
            /// <param name="onProgress"></param>
            public void AddCallback(Action<UnityEngine.Object> onFinish, Action<float> onProgress)
            {
                if (onFinish != null)
                {
                    m_OnFinish += onFinish;
                }

                if (onProgress != null)
                {
                    m_OnProgress += onProgress;
                }
            }

            /// <summary>
            /// 开始异步加载对象的协程方法
            /// </summary>
            /// <returns></returns>
            public IEnumerator LoadAssetAsync()
            {
                // An instance that has already finished answers at once from m_Asset, with no new
                // request and no progress report.
                if (m_Asset != null)
                {
                    if (m_OnFinish != null)
                    {
                        m_OnFinish(m_Asset);
                    }
                    yield break;
                }

                //开始异步加载
                ResourceRequest resRequest = Resources.LoadAsync(m_Path, m_Type);
                m_LoadProgress = 0f;
                m_IsAbort = false;

                // Progress is reported once per frame across two loops, the first until progress
                // reaches 0.9 and the second until isDone. Both loops stop at once if Abort is
                // called.
                while (!m_IsAbort && resRequest.progress < 0.9f)
                {
                    m_LoadProgress = resRequest.progress;

                    if (m_OnProgress != null)
                    {
                        m_OnProgress(m_LoadProgress);
                    }

                    yield return null;
                }

                while (!m_IsAbort && !resRequest.isDone)//注：不用再次提升最后进度了，前面的while循环出来后进度已经到了90%了，这个while循环如果检测不到isDone就会持续不断的更新进度，如果在这个循环结束后再慢慢提升进度反而显的奇怪了
                {
                    m_LoadProgress = resRequest.progress;

                    if (m_OnProgress != null)
                    {
                        m_OnProgress(m_LoadProgress);
                    }

                    yield return null;
                }

                if (!m_IsAbort)
                {
                    // The asset is null if nothing of m_Type exists at m_Path; m_OnFinish still
                    // runs, with null.
                    m_Asset = resRequest.asset;
                    // If isDone arrives before the progress shows 1, a final report of 1 is sent
                    // before m_OnFinish. For example, a last reading of 0.9 is followed by a
                    // report of 1.
                    if (m_LoadProgress < 1f)
                    {
                        m_LoadProgress = 1f;
                        if (m_OnProgress != null)
                        {
                            m_OnProgress(m_LoadProgress);
                        }
                    }

                    if (m_OnFinish != null)
                    {
                        m_OnFinish(m_Asset);
                    }
                }
            }

            /// <summary>
            /// 终止加载
            /// </summary>
            public void Abort()
            {
                m_IsAbort = true;
            }
        }
        #endregion
        #region 辅助类

        //多资源加载加载
        private class MultiAssetLoader
        {
            //总进度用
            private class AssetLoadingInfo
            {
                public string path;
                public bool isFinished;
                public float progress;
            }

            private MonoBehaviour m_Mono;
            private string[] m_Paths;
            /// <summary>
            /// Keyed by path. The paths come from a dictionary's keys, so they are distinct and the
            /// Add in ResetLoadingInfos cannot collide.
            /// </summary>
            private Dictionary<string, AssetLoadingInfo> m_FinishedDic = new Dictionary<string, AssetLoadingInfo>();
            private bool m_IsAllFinish;
            private float m_TotalProgress;


            public MultiAssetLoader(string[] paths, MonoBehaviour mono)
            {
                m_Paths = paths;
                m_Mono = mono;
            }

            public void LoadAssetsAsync(Action<string, UnityEngine.Object> onOneFinish, Action onAllFinish, Action<float> onTotalProgress)
            {
                m_IsAllFinish = false;
                m_TotalProgress = 0f;
                ResetLoadingInfos();

                // A path that is already cached finishes synchronously inside LoadAsync, calling
                // RecordFinish before _CheckLoading starts. If every path is cached, m_IsAllFinish
                // is already true and onAllFinish runs inside the StartCoroutine call.
                for (int index = 0; index < m_Paths.Length; index++)
                {
                    string curPath = m_Paths[index];//本地保存一份可以防止异步加载中的lamda延长path的引用时间，取的时候拿会被后面的值覆盖了！

                    // Loads go through the shared manager, so a path that is already loading
                    // elsewhere is joined rather than loaded a second time.
                    Instance.LoadAsync<UnityEngine.Object>(curPath, (obj) =>//异步加载委托执行后是没有该方法这个栈帧的
                        {
                            if (onOneFinish != null)
                            {
                                onOneFinish(curPath, obj);
                            }
                            RecordFinish(curPath);//单个文件记录载入完毕,异步加载完毕才记录，这可以健壮你的代码
                        },
                        (p) =>//进度委托执行后是没有该方法这个栈帧的
                        {
                            RecordProgress(curPath, p);

                            if (onTotalProgress != null)
                            {
                                onTotalProgress(m_TotalProgress);
                            }

                        });
                }

                // Completion is polled each frame rather than fired from RecordFinish, so
                // onAllFinish runs at most once, and only after the loop has registered every
                // path.
                m_Mono.StartCoroutine(_CheckLoading(onAllFinish, onTotalProgress));
            }

            private IEnumerator _CheckLoading(Action onAllFinish, Action<float> onTotalProgress)
            {
                while (!m_IsAllFinish)
                {
                    yield return null;
                }

                // If the summed total is still under 1 when every path is done, a final report of
                // exactly 1 is sent before onAllFinish.
                if (m_TotalProgress < 1f)
                {
                    m_TotalProgress = 1f;
                    if (onTotalProgress != null)
                    {
                        onTotalProgress(m_TotalProgress);
                    }
                }

                if (onAllFinish != null)
                {
                    onAllFinish();
                }
            }

            /// <summary>
            /// Rebuilds the table with every path unfinished at progress 0, so a loader that is
            /// reused starts over.
            /// </summary>
            private void ResetLoadingInfos()
            {
                m_FinishedDic.Clear();
                for (int i = 0; i < m_Paths.Length; i++)
                {
                    AssetLoadingInfo info = new AssetLoadingInfo();
                    info.path = m_Paths[i];
                    info.isFinished = false;
                    info.progress = 0;
                    m_FinishedDic.Add(m_Paths[i], info);
                }
            }

            private void RecordFinish(string currentFinishPath)
            {
                // Only paths taken from m_Paths reach this method, so the indexer always finds an
                // entry.
                m_FinishedDic[currentFinishPath].isFinished = true;

                bool isAllFinish = true;

                // Every entry is scanned on each finish, so n paths cost on the order of n² checks
                // in all. The flag turns true only when the last path completes.
                foreach (AssetLoadingInfo info in m_FinishedDic.Values)
                {
                    if (!info.isFinished)
                    {
                        isAllFinish = false;
                        break;
                    }
                }

                if (isAllFinish)
                {
                    m_IsAllFinish = true;
                }
            }

            private void RecordProgress(string currentLoadingPath, float progress)
            {
                m_FinishedDic[currentLoadingPath].progress = progress;

                float totalProgress = 0f;
                // Each path carries equal weight. For example, 4 paths at progress 1, 0.5, 0 and 0
                // give 0.25 + 0.125 = 0.375.
                float onceProgress = 1f / m_FinishedDic.Count;

                foreach (AssetLoadingInfo info in m_FinishedDic.Values)
                {
                    totalProgress += onceProgress * info.progress;
                }
                m_TotalProgress = totalProgress;
            }


        }
        #endregion
        protected override void OnInit()
        {
            // The manager survives scene loads and is hidden from the Hierarchy, so its cache and
            // coroutines outlive the scene that created it.
            DontDestroyOnLoad(this.gameObject);

            gameObject.hideFlags = HideFlags.HideInHierarchy;
        }

        /// <summary>
        /// 通过路径加载资源（同步）
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public T Load<T>(string path) where T : UnityEngine.Object
        {
            // An empty path returns null without touching the cache.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            UnityEngine.Object assetObj;

            #region 从字典中读取


            if (m_AssetsDic.TryGetValue(path, out assetObj))
            {
                // A cached entry can be a destroyed Unity object, which compares equal to null, or
                // another type of asset at that path; it is dropped and reloaded.
                if (assetObj is T && assetObj != null)
                {
                    return assetObj as T;
                }
                else
                {
                    m_AssetsDic.Remove(path);
                }
            }
            #endregion
            #region 从AssetBundle中读取
            // The bundle lookup uses the path as given, including any extension; only the
            // Resources fallback below strips the extension.
            assetObj = GetFromAssetBundle<T>(path);
            if (assetObj != null)
            {
                // The key is absent here, since it was either never cached or removed just above,
                // so Add cannot collide.
                m_AssetsDic.Add(path, assetObj);
            }
            else
            {
                #region 解决Resources有时不能使用后缀名的情况
                string ext = Path.GetExtension(path);//返回值包含"."
                if (!string.IsNullOrEmpty(ext))
                {
                    // Every occurrence of the extension text is removed; for example,
                    // "UI/icon.png" becomes "UI/icon".
                    path = path.Replace(ext, string.Empty);
                }
                #endregion

                #region 从Resources直接读取
                assetObj = Resources.Load<T>(path);

                if (assetObj != null)
                {
                    // The cache key is the stripped path. "UI/icon.png" is stored as "UI/icon", so
                    // a later call that includes the extension misses the cache and repeats the
                    // bundle and Resources steps.
                    m_AssetsDic[path] = assetObj;
                }
                #endregion
            }
            #endregion

            return assetObj as T;
        }

        /// <summary>
        /// 通过路径异步加载资源
        /// </summary>
        /// <param name="path"></param>
        /// <param name="onFinish"></param>
        public void LoadAsync<T>(string path, Action<T> onFinish) where T : UnityEngine.Object
        {
            LoadAsync(path, onFinish, null);
        }

        public void LoadAsync<T>(string path, Action<T> onFinish, Action<float> onProgress) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(path))
            {
                if (onFinish != null)
                {
                    // An empty path still calls back, with null, so a caller waiting for a result
                    // is answered.
                    onFinish(null);
                }
                return;
            }

            UnityEngine.Object assetObj;
            bool isContain = m_AssetsDic.TryGetValue(path, out assetObj);
            // A cache hit reports progress 1 and calls onFinish before LoadAsync returns.
            if (isContain == true && assetObj is T && assetObj != null)
            {
                T asset = assetObj as T;

                //直接返回异步加载后获得的数据
                if (onProgress != null)
                {
                    onProgress(1f);
                }

                if (onFinish != null)
                {
                    onFinish(asset);
                }
                return;
            }
            // A destroyed cached object is evicted so it gets loaded again; one of another type is
            // replaced once T is loaded.
            if (isContain == true && assetObj == null)
            {
                m_AssetsDic.Remove(path);
            }

            AssetLoadInfo info;
            // A load already running for this path is joined rather than restarted. That load was
            // started with its own T, so obj as T gives null if this caller asked for a different
            // type.
            m_LoadingAssetDic.TryGetValue(path, out info);

            if (info != null)
            {
                info.AddCallback(
                    (obj) =>
                    {
                        if (onFinish != null)
                        {
                            T asset = obj as T;
                            onFinish(asset);
                        }
                    },
                    onProgress);
                return;
            }

            // The asynchronous path loads from Resources only, not from asset bundles, and passes
            // the path with any extension still on it.
            info = new AssetLoadInfo(path, typeof(T));
            info.AddCallback(
                (obj) =>
                {
                    T asset = obj as T;
                    if (asset != null)
                    {
                        // Only non-null results are cached; a failed load can be retried later. A
                        // synchronous Load of the path meanwhile may have cached it already.
                        m_AssetsDic[path] = asset;
                    }
                    // The entry is removed before onFinish runs, so a LoadAsync call made inside
                    // onFinish finds the cached asset instead of this finished entry.
                    m_LoadingAssetDic.Remove(path);//加载完成后从正在加载的字典中去除该记录

                    if (onFinish != null)
                    {
                        onFinish(asset);
                    }
                },
                onProgress);
            // The entry is added before StartCoroutine because the coroutine starts running inside
            // that call. The finish callback removes this entry, so it must already exist for the
            // removal to take effect.
            m_LoadingAssetDic.Add(path, info);
            StartCoroutine(info.LoadAssetAsync());
        }

        public void LoadMultiAsync(Dictionary<string, Action<UnityEngine.Object>> loadInfo, Action onAllFinish)
        {
            LoadMultiAsync(loadInfo, onAllFinish, null);
        }

        public void LoadMultiAsync(Dictionary<string, Action<UnityEngine.Object>> loadInfo, Action onAllFinish, Action<float> onTotalProgress)
        {
            if (loadInfo == null || loadInfo.Count == 0)
            {
                return;
            }

            // The keys are copied so that the loader works on a fixed list of paths. loadInfo is
            // still read later to find each path's callback, so changes to it before the loads
            // finish change which callbacks run.
            string[] tmpPaths = new string[loadInfo.Keys.Count];

            loadInfo.Keys.CopyTo(tmpPaths, 0);

            // The manager keeps no reference to the loader; it stays alive through the closures
            // and the coroutine it starts.
            MultiAssetLoader mutiLoader = new MultiAssetLoader(tmpPaths, this);
            mutiLoader.LoadAssetsAsync((objPath, obj) =>
            {
                Action<UnityEngine.Object> callback;
                if (loadInfo.TryGetValue(objPath, out callback))
                {
                    if (callback != null)
                    {
                        callback(obj);
                    }
                }
            }, onAllFinish, onTotalProgress);
        }



        /// <summary>
        /// 中断正在异步加载的任务并清空已加载资源的缓存
        /// </summary>
        public void Clear()
        {
            // Aborted loads never call back, so anyone waiting on them gets no result; the
            // multi-asset loads waiting on them are stopped too.
            StopAllCoroutines();
            if (m_LoadingAssetDic.Count > 0)//中断正在异步加载的任务，主要用于切换场景时
            {
                foreach (KeyValuePair<string, AssetLoadInfo> item in m_LoadingAssetDic)
                {
                    // Abort sets the flag that makes LoadAssetAsync exit without calling back.
                    item.Value.Abort();
                }
            }
            m_LoadingAssetDic.Clear();
            // Cached objects are only dropped from the dictionary, not unloaded; a later request
            // fetches them again.
            m_AssetsDic.Clear();
        }


        private T GetFromAssetBundle<T>(string pathInResources) where T : UnityEngine.Object
        {
            string bundleName;
            // Returns null when the path has no bundle mapping or the bundle is not available,
            // which makes Load fall back to Resources.
            if (AssetBundleManager.Instance.TryGetAssetBundleName(pathInResources, out bundleName))
            {
                AssetBundle bundle = AssetBundleManager.Instance.GetAssetBundle(bundleName);

                if (bundle != null)
                {
                    // An asset is looked up in its bundle by file name alone, extension included;
                    // for example, "UI/Icons/close.png" looks for "close.png".
                    string fileName = Path.GetFileName(pathInResources);
                    return bundle.LoadAsset<T>(fileName);
                }
            }

            return null;
        }
    }
}

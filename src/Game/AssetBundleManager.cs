using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Game
{
    public class AssetBundleManager : UnitySingleton<AssetBundleManager>
    {
        AssetBundleManifest m_ManifestBundle;
        string[] m_AllBundleNames;
        Dictionary<string, string[]> m_DependenciesDic = new Dictionary<string, string[]>();
        Dictionary<string, AssetBundle> m_AssetBundlesDic = new Dictionary<string, AssetBundle>();

        List<AssetConfig> m_AssetConfigList = new List<AssetConfig>();
        Dictionary<string, AssetConfig> m_AssetConfigDic = new Dictionary<string, AssetConfig>();



        #region FunctionPublic

        protected override void OnInit()
        {
            DontDestroyOnLoad(gameObject);
            gameObject.hideFlags = HideFlags.HideInHierarchy;

            InitAssetConfig();
        }

        public IEnumerator LoadAllAssetBundles()
        {
            bool isDone = false;

            //加载依赖
            Debug.Log("初始化 AssetBundle 的依赖");
            InitDependencies(() =>
            {
                if (m_ManifestBundle != null)   //初始化依赖成功
                {
                    Debug.Log(string.Format("开始加载 AssetBundle, count = {0}", m_AllBundleNames.Length));
                    //加载所有Bundle
                    LoadAssetBundles(m_AllBundleNames, true, () =>
                    {
                        isDone = true;
                    });
                }
                else
                {
                    Debug.Log("AssetBundleManifest 获取失败");
                    isDone = true;
                }

            });

            while (!isDone)
            {
                yield return null;
            }

            //加载全部Bundle成功
            Debug.Log(string.Format("AssetBundle 加载完毕, count = {0}", m_AssetBundlesDic.Count));
        }

        public string[] GetAllBundleNames()
        {
            return m_AllBundleNames;
        }

        public AssetBundle GetAssetBundle(string assetBundleName)
        {
            if (!string.IsNullOrEmpty(assetBundleName))
            {
                AssetBundle ret = null;
                if (m_AssetBundlesDic.TryGetValue(assetBundleName, out ret))
                {
                    return ret;
                }
            }

            return null;
        }
        #endregion

        #region FunctionPrivate

        /// <summary>
        /// 加载指定AB包
        /// </summary>
        /// <param name="assetBundleNames"></param>
        /// <param name="includeDepends"></param>
        /// <param name="onFinish"></param>
        public void LoadAssetBundles(string[] assetBundleNames, bool includeDepends, Action onFinish)
        {
            if (assetBundleNames == null || assetBundleNames.Length == 0)
            {
                if (onFinish != null) onFinish();    //all finish loading
                return;
            }

            string[] loadNames = assetBundleNames;

            //是否一并加载依赖
            if (includeDepends)
            {
                List<string> newList = new List<string>();
                for (int i = 0; i < loadNames.Length; i++)
                {
                    if (!newList.Exists(x => x.Equals(loadNames[i])))
                    {
                        newList.Add(loadNames[i]);   //加载自己
                    }

                    List<string> dependsList = null;
                    GetAllDependenciesDeep(loadNames[i], ref dependsList);  //加载依赖
                    if (dependsList != null)
                    {
                        for (int j = 0; j < dependsList.Count; j++)
                        {
                            if (!newList.Exists(x => x.Equals(dependsList[j])))
                            {
                                newList.Add(dependsList[j]);
                            }
                        }
                    }
                }
                loadNames = newList.ToArray();
            }

            //移除之前已经加载的部分
            List<string> notLoadedList = new List<string>(loadNames);
            for (int i = notLoadedList.Count - 1; i >= 0; i--)
            {
                if (m_AssetBundlesDic.ContainsKey(notLoadedList[i]))
                {
                    notLoadedList.RemoveAt(i);
                }
            }
            loadNames = notLoadedList.ToArray();

            string[] paths = new string[loadNames.Length];
            for (int i = 0; i < loadNames.Length; i++)
            {
                paths[i] = GetPath(loadNames[i]);
            }



            //DEBUG LOG
#if UNITY_EDITOR
            string debugLog = string.Empty;
            for (int i = 0; i < loadNames.Length; i++)
            {
                if (i != loadNames.Length - 1)
                {
                    debugLog += loadNames[i] + "\n";
                }
                else
                {
                    debugLog += loadNames[i];
                }
            }

            Debug.Log(string.Format("Load AssetBundles: count = {0}, names = \n{1}", loadNames.Length, debugLog));
#endif

            LoadBundlesFromDisk(paths, (bundles) =>
            {
                if (bundles != null)
                {
                    for (int i = 0; i < paths.Length; i++)
                    {
                        AssetBundle bundle = null;
                        if (bundles.TryGetValue(paths[i], out bundle) && bundle != null)
                        {
                            if (!m_AssetBundlesDic.ContainsKey(loadNames[i]))
                            {
                                m_AssetBundlesDic.Add(loadNames[i], bundle);
                            }
                        }
                    }
                }

                if (onFinish != null) onFinish();    //all finish loading
            });
        }

        #region LoadDepends

        /// <summary>
        /// 获取Manifest, 并加载所有Bundle的依赖项
        /// </summary>
        /// <param name="onFinish"></param>
        private void InitDependencies(Action onFinish = null)
        {
            LoadManifest((manifest) =>
            {
                if (manifest != null)
                {
                    string[] bundleNames = manifest.GetAllAssetBundles();

                    for (int i = 0; i < bundleNames.Length; i++)
                    {
                        string[] depends = manifest.GetAllDependencies(bundleNames[i]);
                        if (!m_DependenciesDic.ContainsKey(bundleNames[i]))
                        {
                            m_DependenciesDic.Add(bundleNames[i], depends);
                        }
                    }

                    m_AllBundleNames = bundleNames;
                }

                if (onFinish != null) onFinish();    //all finish loading
            });
        }

        /// <summary>
        /// 获取Manifest
        /// </summary>
        /// <param name="onFinish"></param>
        /// <returns></returns>
        private void LoadManifest(Action<AssetBundleManifest> onFinish)
        {
            if (m_ManifestBundle != null)
            {
                if (onFinish != null) onFinish(m_ManifestBundle);
                return;
            }
            else
            {
                string manifestPath = GetPath(ResourceDefine.ManifestBundleName);

                LoadBundlesFromDisk(new string[1] { manifestPath }, bundles =>
                   {
                       AssetBundleManifest manifest = null;
                       if (bundles != null)
                       {
                           AssetBundle manifestBundle = null;
                           if (bundles.TryGetValue(manifestPath, out manifestBundle) && manifestBundle != null)
                           {
                               manifest = manifestBundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
                           }
                       }

                       m_ManifestBundle = manifest;

                    if (onFinish != null) onFinish(manifest);
                   });
            }
        }

        private void GetAllDependenciesDeep(string assetBundleName, ref List<string> dependsList)
        {
            if (dependsList == null)
            {
                dependsList = new List<string>();

                if (!string.IsNullOrEmpty(assetBundleName))
                {
                    dependsList.Add(assetBundleName); //包含自己
                }
            }


            string[] depends = GetDependencies(assetBundleName);
            if (depends != null && depends.Length > 0)
            {
                var knownList = dependsList;
                List<string> newList = new List<string>();
                for (int i = 0; i < depends.Length; i++)
                {
                    if (!knownList.Exists(x => x.Equals(depends[i])))
                    {
                        newList.Add(depends[i]);
                    }
                }
                if (newList.Count == 0)
                    return;

                dependsList.AddRange(newList);
                for (int i = 0; i < newList.Count; i++)
                {
                    GetAllDependenciesDeep(newList[i], ref dependsList);
                }
            }
        }

        private string[] GetDependencies(string assetBundleName)
        {
            if (!string.IsNullOrEmpty(assetBundleName))
            {
                string[] ret = null;
                if (m_DependenciesDic.TryGetValue(assetBundleName, out ret))
                {
                    return ret;
                }
            }

            return null;
        }
        #endregion
        #region LoadAB

        /// <summary>
        /// Load指定资源包, "res/pack/postfx.ab" 此类path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="onFinishLoad"></param>
        private void LoadBundlesFromDisk(string[] paths, Action<Dictionary<string, AssetBundle>> onFinishLoad)
        {
            StartCoroutine(_LoadBundlesFromDisk(paths, onFinishLoad));
        }

        private IEnumerator _LoadBundlesFromDisk(string[] paths, Action<Dictionary<string, AssetBundle>> onFinishLoad)
        {

            if (paths == null || paths.Length == 0 || onFinishLoad == null)
            {
                if (onFinishLoad != null) onFinishLoad(null);
                yield break;
            }

            Dictionary<string, AssetBundle> bundleDic = new Dictionary<string, AssetBundle>();

            for (int i = 0; i < paths.Length; i++)
            {
                if (paths[i] != null && !bundleDic.ContainsKey(paths[i]))
                {
                    var www = new WWW(ResourceDefine.MakeStreamingAssetsPathForWWW(paths[i]));
                    yield return www;

                    if (www.error == null)
                    {
                        var assetBund = www.assetBundle;

                        if (assetBund != null)
                        {
                            bundleDic.Add(paths[i], assetBund);
                        }
                    }

                    www.Dispose();
                }
            }

            if (onFinishLoad != null) onFinishLoad(bundleDic);   //finish loading
        }

        private string GetPath(string bundleName)
        {
            if (bundleName == null)
                bundleName = string.Empty;

            var path = ResourceDefine.AssetBundleDataPath;
            if (!path.EndsWith("/"))
            {
                path += "/";
            }

            return path + bundleName;
        }
        #endregion
        #region 查询包名

        private void InitAssetConfig()
        {
            var list = AssetConfigTools.LoadAssetBundleConfig();
            if (list != null)
            {
                m_AssetConfigList.AddRange(list);
                foreach (var item in list)
                {
                    m_AssetConfigDic.Add(item.pathInResources, item);
                }
            }
        }

        public bool TryGetAssetBundleName(string pathInResources, out string bundleName)
        {
            bundleName = null;

            if (string.IsNullOrEmpty(pathInResources)) return false;

            //查找不带扩展名的
            var ext = Path.GetExtension(pathInResources);
            if (string.IsNullOrEmpty(ext))
            {
                for (int i = 0; i < m_AssetConfigList.Count; i++)
                {
                    var config = m_AssetConfigList[i];
                    var pathInResourcesWithoutExtension = config.pathInResources.Replace(Path.GetExtension(config.pathInResources), string.Empty);
                    if (pathInResources == pathInResourcesWithoutExtension)
                    {
                        bundleName = config.bundleName;
                        return true;
                    }
                }
            }
            else //查找带扩展名的
            {
                //scene/hall
                //res/pack/icon_skill.png

                AssetConfig ret = null;
                if (m_AssetConfigDic.TryGetValue(pathInResources, out ret))
                {
                    if (ret != null)
                    {
                        bundleName = ret.bundleName;
                        return true;
                    }
                }
            }


            return false;
        }
        #endregion
        #endregion
    }
}

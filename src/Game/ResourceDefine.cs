/*
 * Holds path constants and platform-dependent path helpers for the game's resources.
 * StreamingAssetsPath builds the streaming assets root for the current runtime platform, and
 * AssetBundleDataPath and ManifestBundleName are derived from it. MakeStreamingAssetsPathForWWW
 * prefixes a path with the URL scheme needed for WWW-style loading on that platform.
 */
using System.IO;
using UnityEngine;
namespace Game
{

    public class ResourceDefine
    {
        #region 平台相关

        public static string AssetBundleDataPath { get { return StreamingAssetsPath + "AssetBundles/"; } }

        /// <summary>
        /// DirectoryInfo.Name of a path that ends in a separator is its last folder name, so this
        /// gives "AssetBundles".
        /// </summary>
        public static string ManifestBundleName { get { return new DirectoryInfo(AssetBundleDataPath).Name; } }


        /// <summary>
        /// 以streamingAssetsPath为起始目录获取到达某路径的URL（可用于WWW加载）
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string MakeStreamingAssetsPathForWWW(string path)
        {
            string retStr = null;

            RuntimePlatform running_platform = Application.platform; //当前运行平台
            switch (running_platform)
            {
                case RuntimePlatform.Android:
                    retStr = "jar:file://" + path;
                    break;
                case RuntimePlatform.IPhonePlayer:
                    retStr = "file://" + path;
                    break;
                default:
                    retStr = "file://" + path;
                    break;
            }

            return retStr;
        }


        /// <summary>
        /// 获取Streaming根路径
        /// </summary>
        /// <returns></returns>
        public static string StreamingAssetsPath
        {
            get
            {
                string path = null;

                RuntimePlatform running_platform = Application.platform; //当前运行平台
                switch (running_platform)
                {
                    case RuntimePlatform.Android:
                        // Application.dataPath is the APK file here; "!/assets/" addresses entries
                        // inside that archive.
                        path = Application.dataPath + "!/assets/";
                        break;
                    case RuntimePlatform.IPhonePlayer:
                        // On iOS, streaming assets sit in the Raw folder under the app's Data
                        // folder.
                        path = Application.dataPath + "/Raw/";
                        break;
                    default:
                        // Every other platform uses Unity's own streamingAssetsPath, with a
                        // trailing slash added so that file names can be appended directly.
                        path = Application.streamingAssetsPath + "/";
                        break;
                }

                return path;
            }
        }

        #endregion

        #region Resources文件夹内的配置文件定义

        public static string Path_ConfigFileFolder_InResources = "Config";
        /// <summary>
        /// Resolves to "Config/build_info_temp", the file that AssetConfigTools parses. Static
        /// fields are initialised in textual order, so the folder field must stay above this one.
        /// </summary>
        public static string Path_ConfigFile_InResources = Path_ConfigFileFolder_InResources + "/build_info_temp";

        public const string UIAtlasFolderPath = "UI/Arts/Atlas";
        public const string SpriteAtlasPathInResources = "art/SpriteAtlas";

        #endregion
    }
}

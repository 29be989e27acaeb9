/*
 * Reads a text config from Resources and turns each non-blank line into an AssetConfig that pairs
 * a Resources path with a bundle name. LoadAssetBundleConfig loads the text asset at
 * ResourceDefine.Path_ConfigFile_InResources and hands its text to ParseConfig. Either step
 * returns null: the first when the asset is missing, the second when the text is null or empty.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Game
{

    public static class AssetConfigTools
    {
        public static List<AssetConfig> LoadAssetBundleConfig()
        {
            TextAsset textAsset = Resources.Load<TextAsset>(ResourceDefine.Path_ConfigFile_InResources);
            if (textAsset != null)
            {
                return ParseConfig(textAsset.text);
            }
            return null;
        }

        private static List<AssetConfig> ParseConfig(string config)
        {
            if (!string.IsNullOrEmpty(config))
            {
                List<AssetConfig> configList = new List<AssetConfig>();

                StringReader reader = new StringReader(config);
                while (true)
                {
                    string line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    // Lines that are blank after trimming are skipped, so empty lines and trailing
                    // newlines add no entries.
                    line = line.Trim();
                    if (!string.IsNullOrEmpty(line))
                    {
                        AssetConfig item = new AssetConfig();
                        // Each line must hold at least two fields separated by "|". Empty fields
                        // are dropped before indexing, so "a||b" still gives path "a" and bundle
                        // "b". Any fields after the second are ignored.
                        string[] itemArr = line.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
                        item.pathInResources = itemArr[0].Trim();
                        item.bundleName = itemArr[1].Trim();
                        configList.Add(item);
                    }
                }
                reader.Close();

                return configList;
            }
            return null;
        }
    }
}

/*
 * Reads and writes files, either from Unity's Resources folder or straight from disk, depending on
 * LoadType. Failures come back as null from the reads and as false from the write, not as
 * exceptions. Disk errors are logged as warnings, while a Resources asset that is missing returns
 * null without a log.
 */
using System.IO;
using UnityEngine;
namespace Game
{
    public static class FileHelper
    {
        public enum LoadType
        {
            Resource,//从Resources文件夹读取
            IO,//从磁盘读取文件
        }

        public static byte[] ReadBytes(string filePath, LoadType loadType)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                switch (loadType)
                {
                    case LoadType.Resource:
                        // Resources paths are relative to a Resources folder and are given without
                        // a file extension.
                        TextAsset textAsset = Resources.Load<TextAsset>(filePath);
                        if (textAsset != null)
                        {
                            return textAsset.bytes;
                        }
                        break;
                    case LoadType.IO:
                        // Any exception from the disk read, such as a missing file or denied
                        // access, is caught and logged. The method then falls through to return
                        // null.
                        try
                        {
                            return File.ReadAllBytes(filePath);
                        }
                        catch
                        {
                            Debug.LogWarning(string.Format("FileLoader : ReadBytes() failed! filePath = {0}, loadType = {1}", filePath, loadType.ToString()));
                        }
                        break;
                }
            }

            return null;
        }

        public static string ReadText(string filePath, LoadType loadType)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                switch (loadType)
                {
                    case LoadType.Resource:
                        TextAsset textAsset = Resources.Load<TextAsset>(filePath);
                        if (textAsset != null)
                        {
                            return textAsset.text;
                        }
                        break;
                    case LoadType.IO:
                        try
                        {
                            return File.ReadAllText(filePath);
                        }
                        catch
                        {
                            Debug.LogWarning(string.Format("FileLoader : ReadText() failed! filePath = {0}, loadType = {1}", filePath, loadType.ToString()));
                        }
                        break;
                }
            }

            return null;
        }

        public static bool WriteText(string text, string path)
        {
            // Empty text counts as nothing to write: the method returns false without opening the
            // file, so an existing file is left as it is.
            if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(path))
            {
                try
                {
                    // Creates the file or overwrites it entirely. If the directory does not exist,
                    // the exception is caught and the method returns false.
                    File.WriteAllText(path, text);
                    return true;
                }
                catch
                {
                    Debug.LogWarning(string.Format("FileLoader : WriteText() failed! filePath = {0}", path));
                }
            }

            return false;
        }
    }
}

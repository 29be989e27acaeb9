/*
 * Converts between JSON and objects through LitJson's JsonMapper, working from strings or files
 * and back. The enum selects the backend; it has one member, and any other value gives an empty
 * result. Null or empty input returns default(T) or null straight away, and file errors are caught
 * and turned into those same empty results instead of being thrown.
 */
using System.IO;

namespace JsonUtil
{
    /// <summary>
    /// JSON序列化与反序列化助手类。
    /// </summary>
    public static class JsonHelper
    {
        public enum JsonLib
        {
            LitJson,        // 使用LitJson
        }

        /***********************************************************************************
         ***********************************************************************************
         *                                 XXX -> 对象
         ***********************************************************************************
         ***********************************************************************************/
        #region JSON String ⇒ Object
        public static T ToObject<T>(string jsonString, JsonLib libType = JsonLib.LitJson)
        {
            if (string.IsNullOrEmpty(jsonString))
            {
                // For reference types this is null, and for value types it is their zero value;
                // for example, ToObject<int>("") gives 0.
                return default(T);
            }

            switch (libType)
            {
                case JsonLib.LitJson:
                    // Malformed JSON is not caught here, so any exception JsonMapper throws
                    // reaches the caller.
                    return LitJson.JsonMapper.ToObject<T>(jsonString);

                default:
                    return default(T);
            }
        }
        #endregion

        #region File ⇒ Object
        /// <summary>
        /// 将JSON数据文件解析成对象。
        /// </summary>
        public static T ToObjectWithPath<T>(string jsonFilePath, JsonLib libType = JsonLib.LitJson)
        {
            if (string.IsNullOrEmpty(jsonFilePath))
            {
                return default(T);
            }

            string jsonString = null;
            try
            {
                // A missing or unreadable file leaves jsonString null, which ToObject turns into
                // default(T), so a bad path and an empty file give the same result.
                jsonString = File.ReadAllText(jsonFilePath);
            }
            catch
            { }

            return ToObject<T>(jsonString, libType);
        }
        #endregion


        /***********************************************************************************
         ***********************************************************************************
         *                                 对象 -> JSON
         ***********************************************************************************
         ***********************************************************************************/
        #region JSON String
        public static string ToJson(object obj, JsonLib libType = JsonLib.LitJson)
        {
            if (obj == null) return null;

            switch (libType)
            {
                case JsonLib.LitJson:
                    return LitJson.JsonMapper.ToJson(obj);

                default:
                    return null;
            }
        }
        #endregion
        #region File
        public static bool ToJsonFile(object obj, string fullFilePath, JsonLib libType = JsonLib.LitJson)
        {
            if (!string.IsNullOrEmpty(fullFilePath))
            {
                // A null obj gives a null string, so nothing is written and the method returns
                // false.
                string jsonString = ToJson(obj, libType);
                if (!string.IsNullOrEmpty(jsonString))
                {
                    try
                    {
                        File.WriteAllText(fullFilePath, jsonString);
                        // Returns true only after the write completes; any exception from the
                        // write falls into the empty catch, and the method returns false.
                        return true;
                    }
                    catch
                    { }
                }
            }

            return false;
        }
        #endregion
    }
}

// Stand-in for the Android Java bridge as the ad SDK's native plug-in answers it: no device, no JVM.
// Every call is recorded in AndroidJavaObject.calls (the host can read what reached the native side)
// and answers as a plug-in with nothing ready: false, 0, an empty string; "InitGameSDK" answers the
// value of AndroidJavaObject.initResult, "GetAppVersion" Application.version, "GetOSVersion"
// SystemInfo.operatingSystem; a yes/no query named in AndroidJavaObject.ready (set only by a test's
// own call, e.g. "IsRewardVideoSuc") answers true. No ad is shown and nothing is paid: the native
// side's callbacks (onVideoComplete, PaySuc, ...) are not made here: the host delivers them with
// SendMessage to "(singleton)SDKManager", as the plug-in does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<(string method, object[] args)> calls = new List<(string, object[])>();
        public static string initResult = "";
        public static readonly HashSet<string> ready = new HashSet<string>();
        static AndroidJavaObject() { Host.Resetting += () => { calls.Clear(); initResult = ""; ready.Clear(); }; }

        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) => calls.Add((methodName, args));
        public T Call<T>(string methodName, params object[] args)
        {
            calls.Add((methodName, args));
            if (typeof(T) == typeof(string))
                return (T)(object)(methodName switch { "InitGameSDK" => initResult, "GetAppVersion" => Application.version, "GetOSVersion" => SystemInfo.operatingSystem, _ => "" });
            if (typeof(T) == typeof(bool)) return (T)(object)ready.Contains(methodName);
            return default;
        }
        public T GetStatic<T>(string fieldName) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Game;
using LitJson;

namespace SDK
{
    public class SDK_Android : SDKManager
    {
        AndroidJavaClass jc;
        AndroidJavaObject jo;

        bool mInitFlag = false;

        public override bool InitSDKManager()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
#if UML
                if (jo == null)
                {
                    jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                }
                if (jo != null)
                {
                    try
                    {


                        string initResult = jo.Call<string>("InitGameSDK");
                        SDKInitResult = initResult.Split(new char[] { ',' });

                        mInitFlag = true;
                    }
                    catch (Exception e)
                    {
                        mInitFlag = false;
                        jo = null;
                        jc = null;
                        Debug.LogError("no sdk: " + e.Message);
                    }
                }
#endif
            }

            base.InitSDKManager();

            return true;
        }

        public override bool CheckSingleSDKState(string id)
        {
            bool found = false;
            for (int i = 0; i < SDKInitResult.Length; i++)
            {
                if (SDKInitResult[i] == id)
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        string setSDKTargetLayout(SDKTargetLayout pos)
        {
            return pos.ToString().Replace("ADPOS_", string.Empty).ToLower();
        }

        public override string GetOSVersion()
        {
            if (jo == null || !mInitFlag)
            {
                return string.Empty;
            }

            return jo.Call<string>("GetOSVersion");
        }

        public override string GetAppVersion()
        {
            if (jo == null)
            {
                jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }

            try
            {
                return jo.Call<string>("GetAppVersion");
            }
            catch (Exception)
            {
                return "alpha(not init sdk)";
            }
        }

        public override void Log(string log)
        {
            if (jo == null || !mInitFlag)
            {
                return;
            }

            jo.Call("Log", log);
        }


        //广告服务器配置参数
        public override bool GetAdServerConfig(string data)
        {
            return base.GetAdServerConfig(data);
        }

        //------------------------获取推送状态------------------------------**
        public override bool GetPushState()
        {
            bool ps = true;
            if (jo == null || !mInitFlag)
            {
                return ps;
            }

            ps = jo.Call<bool>("GetPushState");

            return ps;
        }

        public override int GetEnterType()
        {
            if (jo == null || !mInitFlag)
            {
                return 1;
            }

            return jo.Call<int>("GetEnterType");
        }

        //------------------------打开推送------------------------------**
        public override void OpenPush()
        {
            if (jo == null || !mInitFlag)
            {
                return;
            }

            jo.Call("OpenPush");
        }

        //------------------------关闭推送------------------------------**-
        public override void ClosePush()
        {
            if (jo == null || !mInitFlag)
            {
                return;
            }
            jo.Call("ClosePush");
        }

        public override void SendReturnGameByPullMsg()
        {
            if (jo == null || !mInitFlag)
            {
                return;
            }

            SDKManager.Instance.SendFlurryEvent("app_other_count", new Dictionary<string, object> {
                { "return_game","by_pull_msg"}
            });
        }

        //-----------------------发送邮件（直接跳转邮箱发送）-----------------**
        public override void SendEMail(string target, string title, string content)
        {
            if (jo == null || !mInitFlag)
            {
                return;
            }

            jo.Call("SendAndroidEMail", target, title, content);
        }

        //--------------------跳转到商店给好评--------------------**
        public override void TurnToRate()
        {
            if (jo == null || !mInitFlag)
            {
                return;
            }

            jo.Call("TurnToRate");
        }

        //--------------------横幅广告是否准备好----------
        public override bool IsCanShowBanner()
        {
            if (jo == null || !mInitFlag)
            {
                return false;
            }

            return jo.Call<bool>("IsBannerSuc");
        }

        //--------------------广告是否准备好----------
        public override bool IsCanShowInterstitialAD(string param)
        {
            if (jo == null || !mInitFlag)
            {
                return false;
            }

            if (param == null)
            {
                return jo.Call<bool>("IsInterstitialADSuc", string.Empty);
            }

            return jo.Call<bool>("IsInterstitialADSuc", param);
        }

        //----------------------显广告----------------
        public override bool ShowInterstitialAD(string param, int cd, int timeCD)
        {
            bool b = false;
            if (jo == null || !mInitFlag)
            {
                return b;
            }

            if (param == null)
            {
                jo.Call("ShowInterstitialAD", string.Empty, 0, 0);
            }
            else
            {
                jo.Call("ShowInterstitialAD", param, cd, timeCD);
            }

            b = true;
            return b;
        }

        //--------------显示或者隐藏横幅广告--------------
        public override bool ShowOrHideBannerAD(bool show, SDKTargetLayout pos = SDKTargetLayout.ADPOS_BOTTOM)
        {
            bool b = false;
            if (jo == null || !mInitFlag)
            {
                return b;
            }

            if (show)
            {
                jo.Call("ShowBottomADBannar", setSDKTargetLayout(pos));
                b = true;
            }
            else
            {
                jo.Call("HiddenBottomADBannar");
                b = true;
            }

            return b;
        }
        
        public override bool ShowOrHideBNativeBannerAD(bool show, SDKTargetLayout pos = SDKTargetLayout.ADPOS_BOTTOM)
        {
            bool b = false;
            if (jo == null || !mInitFlag)
            {
                return b;
            }

            if (show)
            {
                jo.Call("ShowNativeADBannar", setSDKTargetLayout(pos));
                b = true;
            }
            else
            {
                jo.Call("HiddenNativeADBannar");
                b = true;
            }

            return b;
        }

        //奖励视屏完整
        public override void OnRewaredVideoCompleted()
        {
            base.OnRewaredVideoCompleted();
        }

        //----------------视频是否准备好----------
        public override bool IsCanPlayVideo(string param)
        {
            if (jo == null || !mInitFlag)
            {
                return false;
            }

            if (param == null)
            {
                return jo.Call<bool>("IsRewardVideoSuc", string.Empty);
            }

            return jo.Call<bool>("IsRewardVideoSuc", param);
        }

        //------------播放视屏------
        public override bool ShowRewardVideo(string param)
        {
            bool b = false;
            if (jo == null || !mInitFlag)
            {
                return b;
            }

            if (param == null)
            {
                jo.Call("ShowRewardVideo", string.Empty);
            }
            else
            {
                jo.Call("ShowRewardVideo", param);
            }

            b = true;
            return b;
        }

        protected override void onVideoComplete(string args)
        {
            base.onVideoComplete(args);

            Debug.Log("reward video play complete" + args);
        }

        protected override void onVideoFailed(string args)
        {
            base.onVideoFailed(args);

            Debug.Log("reward video play failed");
        }

        //隐藏所有广告
        public override void HiddenAllAds()
        {
            if (jo == null || !mInitFlag)
            {
                return;
            }

            jo.Call("HiddenAllAds");
        }

        public override void CallAdLifeCycle(int cycleType)
        {
            if (jo == null)
            {
                return;
            }

            if (cycleType > 5 || cycleType < 1)
            {
                Debug.Log("please input 1-5");
                return;
            }

            jo.Call("AdLifeCycle", cycleType);
        }

        public override bool PurchaseProductWithIndentifier(string pInfo)
        {
            if (jo == null)
            {
                return false;
            }

            mCurDeveloperPayload = string.Empty;
            char[] str = DateTime.Now.Ticks.ToString().ToCharArray();
            for (int i = 0; i < str.Length; i++)
            {
                mCurDeveloperPayload += str[i] ^ 42;
            }

            string data = "{" +
                    string.Format("\"Product_Id\":\"{0}\",\"developerPayload\":\"{1}\"", pInfo, mCurDeveloperPayload) +
                "}";

            jo.Call("PurchaseProductWithIndentifier", data);

            return true;
        }

        protected override void PaySuc(string pInfo)
        {
            if (jo == null)
            {
                return;
            }
            mCurDeveloperPayload = string.Empty;
            if (PayCallBack != null)
            {
                JsonData jd = JsonMapper.ToObject(pInfo);
                string pId = jd["productId"].ToString();
                PayCallBack(pId, true);

                //做订单处理
                DoPayOrder(jd["purchaseToken"].ToString());
            }
        }

        protected override void PayFailed(string pInfo)
        {
            if (jo == null)
            {
                return;
            }

            mCurDeveloperPayload = string.Empty;
            if (PayCallBack != null)
            {
                PayCallBack(pInfo, false);
            }
        }

        //服务器订单验证
        private void DoPayOrder(string str)
        {
            if (jo == null || str == string.Empty)
            {
                return;
            }

            jo.Call("DoOrder", str);
        }

        public override void SendFlurryEvent(string eventName, Dictionary<string, object> dict)
        {
            if (jo == null || !mInitFlag)
            {
                return;
            }
#if UML
            jo.Call("SendFlurryEvent", eventName, JsonMapper.ToJson(dict));
#endif
        }

        public override void SendProperty(string key, string value, SDKPropertyType type)
        {
            if (jo == null || !mInitFlag)
            {
                return;
            }

#if UML
            jo.Call("SendProperty", key, value, (int)type);
#endif
        }
    }



    public class SDK_IOS : SDKManager
    {
        public const string AppStoreID = "APP_STORE_ID";
        public override bool InitSDKManager()
        {
            IOSInterface.InitSDK();

            base.InitSDKManager();

            return true;
        }

        public override string GetOSVersion()
        {
            return SystemInfo.operatingSystem;
        }

        public override string GetAppVersion()
        {
            return IOSInterface.GetAppVersion();
        }

        public override int GetEnterType()
        {
            if (IOSInterface.IsEnterFromLocalNotification())
            {
                return 0;
            }

            return 1;
        }

        public override bool GetAdServerConfig(string data)
        {
            return base.GetAdServerConfig(data);
        }

        public override void OpenPush()
        {

        }

        public override void ClosePush()
        {

        }


        public override void SendEMail(string target, string title, string content)
        {
            Uri uri = new Uri(string.Format("mailto:{0}?subject={1}&body={2}", target, Uri.EscapeDataString(title), Uri.EscapeDataString(content)));
            Application.OpenURL(uri.AbsoluteUri);
        }

        //--------------------跳转到商店给好评--------------------**
        public override void TurnToRate()
        {
            String url = string.Format("itms-apps://itunes.apple.com/app/id{0}", AppStoreID);
            Application.OpenURL(url);
        }

        public override bool IsCanShowBanner()
        {
            return IOSInterface.IsBannerReady();
        }

        public override bool IsCanShowInterstitialAD(string param)
        {
            return IOSInterface.IsInterstitialReady(param);
        }

        //------------显广告----------
        public override bool ShowInterstitialAD(string param, int cd, int timeCD)
        {
            IOSInterface.ShowInterstitialAD(param, cd, timeCD);

            return true;
        }



        //--------------显示或者隐藏横幅广告--------------
        public override bool ShowOrHideBannerAD(bool show, SDKTargetLayout pos = SDKTargetLayout.ADPOS_BOTTOM)
        {
            if (show)
            {
                IOSInterface.ShowADBannar();
            }
            else
            {
                IOSInterface.HideADBannar();
            }

            return true;
        }
       
        public override bool ShowOrHideBNativeBannerAD(bool show, SDKTargetLayout pos = SDKTargetLayout.ADPOS_BOTTOM)
        {
            return false;
        }

        //奖励视屏完整
        public override void OnRewaredVideoCompleted()
        {
            base.OnRewaredVideoCompleted();
        }

        //--------------视频是否准备好----------
        public override bool IsCanPlayVideo(string param)
        {
            return IOSInterface.IsRewardVideoReady(param);
        }

        //------------播放视屏------
        public override bool ShowRewardVideo(string param)
        {
            IOSInterface.ShowRewardVideo(param);
            return true;
        }

        protected override void onVideoComplete(string args)
        {
            base.onVideoComplete(args);

            Debuger.Log("reward video play complete");
        }

        protected override void onVideoFailed(string args)
        {
            base.onVideoFailed(args);

            Debuger.Log("reward video play failed");
        }

        //隐藏所有广告
        public override void HiddenAllAds()
        {
        }

        public override bool PurchaseProductWithIndentifier(string pInfo)
        {
            return true;
        }

        protected override void PaySuc(string pInfo)
        {
            if (PayCallBack != null)
            {
                PayCallBack(pInfo, true);
            }
        }

        protected override void PayFailed(string pInfo)
        {
            if (PayCallBack != null)
            {
                PayCallBack(pInfo, false);
            }
        }

        public override void SendFlurryEvent(string eventName, Dictionary<string, object> dict)
        {
            if (dict != null && dict.Count > 0)
            {
                string data = JsonUtil.JsonHelper.ToJson(dict, JsonUtil.JsonHelper.JsonLib.LitJson);
                IOSInterface.SendFlurryEvent(eventName, data);
            }
        }

        public override void SendProperty(string key, string value, SDKPropertyType type)
        {
            switch (type)
            {
                case SDKPropertyType.SetUserProperty:
                    {
                        break;
                    }
                case SDKPropertyType.SetAddedProperty:
                    {
                        IOSInterface.SetAddedProperty(key, value);
                        break;
                    }
                case SDKPropertyType.SetOnceProperty:
                    {
                        IOSInterface.SetOnceProperty(key, value);
                        break;
                    }
            }
        }

        public event Action onUnityViewWillAppearCallback;
        public event Action OnUnityViewDidAppearCallback;
        public event Action OnUnityViewWillDisappearCallback;
        public event Action OnUnityViewDidDisappearCallback;
        void OnUnityViewWillAppear()
        {
            if (onUnityViewWillAppearCallback != null)
            {
                onUnityViewWillAppearCallback();
            }

            Debuger.Log("------------------------OnUnityViewWillAppear");
        }

        void OnUnityViewDidAppear()
        {
            if (OnUnityViewDidAppearCallback != null)
            {
                OnUnityViewDidAppearCallback();
            }
            Debuger.Log("------------------------OnUnityViewDidAppear");
        }

        void OnUnityViewWillDisappear()
        {
            if (OnUnityViewWillDisappearCallback != null)
            {
                OnUnityViewWillDisappearCallback();
            }
            Debuger.Log("------------------------OnUnityViewWillDisappear");
        }

        void OnUnityViewDidDisappear()
        {
            if (OnUnityViewDidDisappearCallback != null)
            {
                OnUnityViewDidDisappearCallback();
            }
            Debuger.Log("------------------------OnUnityViewDidDisappear");
        }

        
    }

    public class IOSInterface
    {
#if UMLIOS
    	[DllImport("__Internal")]
		private static extern bool extern_initSDK();

		[DllImport("__Internal")]
		private static extern void extern_showInterstitialAD(string param,int cd,int timeCD);

		[DllImport("__Internal")]
		private static extern void extern_showADBannar();

		[DllImport("__Internal")]
		private static extern void extern_hideADBannar();

		[DllImport("__Internal")]
		private static extern void extern_showRewardVideo(string key);

		[DllImport("__Internal")]
		private static extern bool extern_isInterstitialReady(string key);

		[DllImport("__Internal")]
		private static extern bool extern_isBannerReady();

		[DllImport("__Internal")]
		private static extern bool extern_isRewardVideoReady(string key);

		[DllImport("__Internal")]
		private static extern string extern_getConfigConstant (); 

		[DllImport("__Internal")]
		private static extern void extern_sendFlurryEvent(string eventName,string data);

		[DllImport("__Internal")]
		private static extern void extern_setUserID(string userID);
		[DllImport("__Internal")]
		private static extern void extern_autoSetUserID();
		[DllImport("__Internal")]
		private static extern void extern_setUserProperty(string propertiesData);
		[DllImport("__Internal")]
		private static extern void extern_setAddedProperty(string key,string addValue);
		[DllImport("__Internal")]
		private static extern void extern_setOnceProperty(string key,string value);

		[DllImport("__Internal")]
		private static extern string extern_getAppVersion();

		[DllImport("__Internal")]
		private static extern bool extern_IsEnterFromLocalNotification();
		
		[DllImport("__Internal")]
		private static extern void extern_DoTest();

#else
        private static bool extern_initSDK()
        {
            return false;
        }

        private static void extern_showInterstitialAD(string param, int cd, int timeCD)
        {

        }

        private static void extern_showADBannar()
        {

        }

        private static void extern_hideADBannar()
        {

        }
        private static void extern_showRewardVideo(string key)
        {

        }
        private static bool extern_isInterstitialReady(string key)
        {
            return false;
        }

        private static bool extern_isBannerReady()
        {
            return false;
        }

        private static bool extern_isRewardVideoReady(string key)
        {
            return false;
        }

        private static string extern_getConfigConstant()
        {
            return null;
        }

        private static void extern_sendFlurryEvent(string eventName, string data)
        {

        }

        private static void extern_setUserID(string userID)
        {

        }
        private static void extern_autoSetUserID()
        {

        }
        private static void extern_setUserProperty(string propertiesData)
        {

        }
        private static void extern_setAddedProperty(string key, string addValue)
        {

        }
        private static void extern_setOnceProperty(string key, string value)
        {

        }
        private static string extern_getAppVersion()
        {
            return Application.version;
        }
        private static bool extern_IsEnterFromLocalNotification()
        {
            return false;
        }
        private static void extern_DoTest()
        {

        }

#endif

        public static bool InitSDK()
        {
            return extern_initSDK();
        }

        public static void ShowInterstitialAD(string param, int cd, int timeCD)
        {
            extern_showInterstitialAD(param, cd, timeCD);
        }

        public static void ShowADBannar()
        {
            extern_showADBannar();
        }

        public static void HideADBannar()
        {
            extern_hideADBannar();
        }

        public static void ShowRewardVideo(string key)
        {
            extern_showRewardVideo(key);
        }
        public static bool IsInterstitialReady(string key)
        {
            return extern_isInterstitialReady(key);
        }

        public static bool IsBannerReady()
        {
            return extern_isBannerReady();
        }

        public static bool IsRewardVideoReady(string key)
        {
            return extern_isRewardVideoReady(key);
        }

        public static string GetConfigConstant()
        {
            return extern_getConfigConstant();
        }

        public static void SendFlurryEvent(string eventName, string data)
        {
            extern_sendFlurryEvent(eventName, data);
        }

        public static void SetUserID(string userID)
        {
            extern_setUserID(userID);
        }

        public static void AutoSetUserID()
        {
            extern_autoSetUserID();
        }

        public static void SetUserProperty(string propertiesData)
        {
            extern_setUserProperty(propertiesData);
        }

        public static void SetAddedProperty(string key, string addValue)
        {
            extern_setAddedProperty(key, addValue);
        }

        public static void SetOnceProperty(string key, string value)
        {
            extern_setOnceProperty(key, value);
        }

        public static string GetAppVersion()
        {
            return extern_getAppVersion();
        }

        public static bool IsEnterFromLocalNotification()
        {
            return extern_IsEnterFromLocalNotification();
        }

        public static void DoTest()
        {
            extern_DoTest();
        }

        static string EncodeToBase64String(string sourceStr)
        {
            if (!string.IsNullOrEmpty(sourceStr))
            {
                byte[] dt = System.Text.Encoding.UTF8.GetBytes(sourceStr);
                string value = Convert.ToBase64String(dt);
                return value;
            }
            return null;
        }
    }
}

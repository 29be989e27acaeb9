/*
 * Provides a platform SDK layer as a persistent singleton: on Android and iPhone, Instance adds an
 * SDK_Android or SDK_IOS component, and elsewhere it adds this base class. The virtual members
 * here give default results, mostly false or no action. A few do real work: they report the OS
 * version, an editor version string and Android-only video availability, and they parse ad server
 * configuration. Results reach game code through VideoReady, the PlayVideoComplete and
 * onSDKReceiveServerConfig events, and the single failure action set by VideoPlayFailed.
 */
using LitJson;
using SDK;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class SDKManager : MonoBehaviour {
    public static string[] SDKInitResult;
    private static SDKManager _instance;
    private static object _lock = new object();
    /// <summary>
    /// Set in OnDestroy and never cleared here, so from then on Instance returns null for the rest
    /// of the run.
    /// </summary>
    private static bool _gameIsQuitting = false;

    public System.Action VideoReady;
    protected System.Action mPlayFailed;
    
    /*
         * 广告相关ID配置项
         */
    public static int InterstitialADCondition = 10005;
    public static float ReturnGameInterstitialADCondition = 120;
    public static float InterstitialTimeCD = 90;
    public static int OpenBanner = 10002;
    public static int RevivePerLevel = 10;
    
    /// <summary>
    /// 激励视频每天播放次数
    /// </summary>
    public static int RewardVideoNumPerDay = 100; 
    
    // cache pay message
    protected string mCurDeveloperPayload = string.Empty;

    /// <summary>
    /// 支付结果的回调
    /// </summary>
    public System.Action<string, bool> PayCallBack;

    public void OnDestroy() {
        // Destroying any SDKManager component sets the shared quitting flag.
        _gameIsQuitting = true;
    }

    /// <summary>
    /// Lazily finds an existing SDKManager in the scene or creates one whose concrete type depends
    /// on the runtime platform, and keeps it across scene loads. Callers must handle null once
    /// quitting has started.
    /// </summary>
    public static SDKManager Instance {
        get {
            if (_gameIsQuitting) {
                Debuger.LogWarning(typeof(SDKManager) + " " + "singleton already destroyed! returning null.");
                return null;
            }

            // Serializes the check-and-create sequence so concurrent callers cannot both create an
            // instance.
            lock (_lock) {
                if (_instance == null) {
                    // An SDKManager already in the scene, of any subclass, is reused before a new
                    // one is created.
                    _instance = FindObjectOfType<SDKManager>();
                    if (_instance == null) {
                        var go = new GameObject();
                        // On Android and iPhone the platform subclass is added; every other
                        // platform, the editor included, gets this base class.
                        switch (Application.platform) {
                            //根据不同平台加载不同SDK
                            case RuntimePlatform.Android:
                                _instance = go.AddComponent<SDK_Android>();
                                break;
                            case RuntimePlatform.IPhonePlayer:
                                _instance = go.AddComponent<SDK_IOS>();
                                break;
                            default:
                                _instance = go.AddComponent<SDKManager>();
                                break;
                        }
                        go.name = "(singleton)" + typeof(SDKManager);
                        // Keeps the object, and so the cached _instance, alive across scene
                        // changes.
                        DontDestroyOnLoad(go);
                        Debuger.Log(_instance.GetType().Name + " is instance");
                    }
                    else {
                        // A found instance is also kept across scene loads.
                        DontDestroyOnLoad(_instance.gameObject);
                    }
                }
                return _instance;
            }
        }
    }

    public virtual bool InitSDKManager() {
        // Turns on push through OpenPush, which is empty in this class, and reports success.
        OpenPush();
        return true;
    }

    public virtual string GetOSVersion() {
        return SystemInfo.operatingSystem;
    }
    
    /// <summary>
    /// 默认应用启动方式
    /// </summary>
    public virtual int GetEnterType() {
        return 1;
    }    

    public virtual void Log(string log) {
        UnityEngine.Debug.Log(log);
    }

    /// <summary>
    /// 获取SDK初始化状态
    /// </summary>
    public virtual bool CheckSingleSDKState(string id) {
        return false;
    }

    public static event Action<Dictionary<string, string>> onSDKReceiveServerConfig;

    /// <summary>
    /// 广告服务器配置
    /// </summary>
    public virtual bool GetAdServerConfig(string data) {
        // Parses data as a JSON object of string values; empty or unparsable data leaves the
        // dictionary null, and this version returns false whatever the input.
        bool flag = false;
        Dictionary<string, string> _dict = null;
        if (!string.IsNullOrEmpty(data)) {
            try {
                _dict = JsonMapper.ToObject<Dictionary<string, string>>(data);
            } catch {
                UnityEngine.Debug.LogError($"广告服务器配置数据解析失败, data = {data}");
                _dict = null;
            }
        }
        // Subscribers are notified even when parsing failed or data was empty, so they receive
        // null and must handle it.
        if (null != onSDKReceiveServerConfig) {
            onSDKReceiveServerConfig(_dict);
        }
        return flag;
    }

    /// <summary>
    /// 获得推送通知接收状态
    /// </summary>
    public virtual bool GetPushState() {
        return false;
    }

    public virtual void OpenPush() {
    }

    public virtual void ClosePush() {
    }

    public virtual void SendReturnGameByPullMsg() {
    }

    public virtual void CallAdLifeCycle(int cycleType) {
    }

    public virtual string GetAppVersion() {
        return "editor";
    }

    /// <summary>
    /// email to developer
    /// </summary>
    public virtual void SendEMail(string target, string title, string content) {
    }

    /// <summary>
    /// 转到评分面板
    /// </summary>
    public virtual void TurnToRate() {
    }

    /// <summary>
    /// 是否可以展示Banner
    /// </summary>
    public virtual bool IsCanShowBanner() {
        return false;
    }

    /// <summary>
    /// 是否可以展示插屏(用于判定是否需要先跳屏)
    /// </summary>
    public virtual bool IsCanShowInterstitialAD(string param) {
        return false;
    }

    /// <summary>
    /// 展示插屏（商业机会）
    /// cd 两次广告的展示间隔
    /// timeCD 所有广告播放的间隔
    /// </summary>
    public virtual bool ShowInterstitialAD(string param, int cd, int timeCD) {
        return false;
    }

    /// <summary>
    /// banner广告
    /// </summary>
    /// <param name="pos">-1:屏幕顶部居中，-2:屏幕底部居中，-3:屏幕左上角，-4:屏幕右上角，-5:屏幕左下角，-6:屏幕右下角</param>
    public virtual bool ShowOrHideBannerAD(bool show, SDKTargetLayout pos = SDKTargetLayout.ADPOS_BOTTOM) {
        // By default, reports that no banner was shown or hidden.
        return false;
    }

    /// <summary>
    /// native banner广告
    /// </summary>
    /// <param name="pos">-1:屏幕顶部居中，-2:屏幕底部居中，-3:屏幕左上角，-4:屏幕右上角，-5:屏幕左下角，-6:屏幕右下角</param>
    public virtual bool ShowOrHideBNativeBannerAD(bool show, SDKTargetLayout pos = SDKTargetLayout.ADPOS_BOTTOM) {
        return false;
    }

    /// <summary>
    /// 当激励视频播放完成
    /// </summary>
    public virtual void OnRewaredVideoCompleted()
    {
        // VideoReady is the plain callback for a finished rewarded video; PlayVideoComplete below
        // is a separate event raised by onVideoComplete.
        if (VideoReady != null)
        {
            VideoReady();
        }
    }


    /// <summary>
    /// 是否可以播放激励视频
    /// </summary>
    public virtual bool IsCanPlayVideo(string param) {
        // True only on Android here; other platforms report that no video can play.
        if (Application.platform == RuntimePlatform.Android) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// 播放激励视频 回调在OnRewaredVideoCompleted()
    /// </summary>
    public virtual bool ShowRewardVideo(string param) {
        return false;
    }
    /// <summary>
    /// 激励视频播放完成后
    /// </summary>
    public event System.Action PlayVideoComplete;
    protected virtual void onVideoComplete(string args)
    {
        // The args string is ignored; only whether subscribers exist matters.
        if(PlayVideoComplete!=null)
        {
            PlayVideoComplete();
        }
    }
    protected virtual void onVideoFailed(string args)
    {
        if (mPlayFailed != null)
        {
            mPlayFailed();
        }
    }
    /// <summary>
    /// 激励视频播放失败
    /// </summary>
    public void VideoPlayFailed(System.Action ac)
    {
        // Assignment replaces any earlier failure action instead of adding to it, and
        // onVideoFailed calls whichever was set last.
        mPlayFailed = ac;
    }

    /// <summary>
    /// 关闭全部广告
    /// </summary>
    public virtual void HiddenAllAds() {
    }


    /// <summary>
    /// 充值
    /// </summary>
    public virtual bool PurchaseProductWithIndentifier(string pInfo) {
        return false;
    }

    /// <summary>
    /// 充值成功
    /// </summary>
    protected virtual void PaySuc(string pInfo) {
    }

    /// <summary>
    /// 充值失败
    /// </summary>
    protected virtual void PayFailed(string pInfo) {
    }

    /// <summary>
    /// 埋点统计
    /// </summary>
    public virtual void SendFlurryEvent(string eventName, Dictionary<string, object> dict) {
    }

    /// <summary>
    /// 统计角色属性
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <param name="type"></param>
    public virtual void SendProperty(string key, string value, SDKPropertyType type) {
    }
}

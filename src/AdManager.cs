/*
 * Wraps the SDKManager ad calls for banner, interstitial and rewarded video ads, and tracks which
 * of them is in progress. Show and watch calls set static flags and store finish callbacks. The
 * game's pause callback then marks an interstitial as actually shown, and the resume path clears
 * the flags, fires the interstitial callback and records the kind of ad in LastReturnType. A
 * one-second timer in Update gives up on an interstitial that never paused the game. A coroutine
 * polls availability every CheckInterval seconds through ADStateChecker, which notifies listeners
 * registered under a key; the literal key "null" is the default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using UnityEngine.UI;
using UnityEngine;

//游戏的广告相关
public class AdManager : UnitySingleton<AdManager>
{
    /// <summary>
    /// Seconds between the periodic availability polls in _CheckState.
    /// </summary>
    private static float CheckInterval = 3;

    public enum ReturnType
    {
        /// <summary>
        /// 没有广告
        /// </summary>
        None,

        /// <summary>
        /// 视频广告
        /// </summary>
        Video,

        /// <summary>
        /// 插屏广告
        /// </summary>
        InterstitialAD,
    }

    /// <summary>
    /// Set while a rewarded video or an interstitial is taken to be on screen. Each flag blocks a
    /// second show of the same kind until it is cleared.
    /// </summary>
    private static bool m_IsIn_AdvertisementVideo;
    private static bool m_IsIn_InterstitialAD;
    /// <summary>
    /// Stored only when the SDK accepted an interstitial. It is called with true on the return to
    /// the game, then cleared.
    /// </summary>
    private static Action<bool> m_OnInterstitialADFinish;
    /// <summary>
    /// Records which ad, if any, the last resume from pause came back from.
    /// </summary>
    public static ReturnType LastReturnType;

    private ADStateChecker m_ADStateChecker = new ADStateChecker();

    /// <summary>
    /// Subscribes to GameSystem's pause callback and starts the polling coroutine. The object
    /// survives scene loads, so polling and registered listeners persist across scenes.
    /// </summary>
    protected override void OnInit()
    {
        DontDestroyOnLoad(gameObject);
        GameSystem.Instance.onApplicationPauseCallback += _OnApplicationPauseCallback;
        StartCoroutine(_CheckState());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Checks InstanceNotAutoCreate rather than Instance, so teardown only unsubscribes from a
        // GameSystem that already exists.
        if (GameSystem.InstanceNotAutoCreate != null)
        {
            GameSystem.InstanceNotAutoCreate.onApplicationPauseCallback -= _OnApplicationPauseCallback;
        }
    }

    /// <summary>
    /// m_StartCheck and m_Timer time the wait for a pause after ShowInterstitialAD. m_IsPause makes
    /// both availability queries return false while the app is paused.
    /// </summary>
    private static bool m_StartCheck;
    private static float m_Timer;
    private static bool m_IsPause;

    void Update()
    {
        if (m_StartCheck)
        {
            m_Timer += Time.deltaTime;
            // No pause arrived within a second of the show call, so the interstitial is taken as
            // not shown. The busy flag is cleared so another show can run, and the stored finish
            // callback is not invoked.
            if (m_Timer >= 1f)
            {
                m_IsIn_InterstitialAD = false;
                m_StartCheck = false;
                m_Timer = 0f;

                //点击插屏没反应（已经点过，并且显示开关打开）
                Debuger.Log("插屏广告没有播放出来!");
            }
        }
    }

    private IEnumerator _CheckState()
    {
        while (true)
        {
            // Both polls pass true, so listeners hear only of changes. The interstitial check runs
            // one frame after the video check.
            yield return new WaitForSeconds(CheckInterval);
            this.m_ADStateChecker.CheckVideo(true, "null");
            yield return null;
            this.m_ADStateChecker.CheckInterstitialAD(true, "null");
        }
    }

    /// <summary>
    /// Forces a notification: passing false makes the checker call the default key's listeners even
    /// when the state is unchanged. It also returns the current video availability.
    /// </summary>
    public static bool CheckVideoStateNow()
    {
        return UnitySingleton<AdManager>.Instance.CheckVideoStateNow("null");
    }

    bool CheckVideoStateNow(string param)
    {
        return this.m_ADStateChecker.CheckVideo(false, param);
    }

    public static bool CheckInterstitialADStateNow()
    {
        return UnitySingleton<AdManager>.Instance.CheckInterstitialADStateNow("null");
    }

    bool CheckInterstitialADStateNow(string param)
    {
        return this.m_ADStateChecker.CheckInterstitialAD(false, param);
    }


    private void OnApplicationFocus(bool hasFocus)
    {
    }

    void _OnApplicationPauseCallback(bool pause)
    {
        // Recorded first, so the Can* queries refuse while the app is in the background.
        m_IsPause = pause;
        if (pause == true)
        {
            //游戏退出
            if (m_StartCheck == true)
            {
                // A pause during the one-second wait means the interstitial did appear. Stopping
                // the timer keeps m_IsIn_InterstitialAD set, so the resume path reports it.
                m_StartCheck = false;
                m_Timer = 0f;
                Debug.Log("检测到插屏广告!");
                //点击插屏有反应（有收到游戏退出的回调）
            }
        }
        else
        {
            _ProcessBackToGame();
        }
    }

    private static void _ProcessBackToGame()
    {
        // Video takes precedence, and its result reaches callers through the SDK callbacks set up
        // in WatchVideoAD, so only the flag is cleared here. For an interstitial, the resume
        // itself is the finish signal: the callback is called once with true, then cleared.
        if (m_IsIn_AdvertisementVideo)
        {
            m_IsIn_AdvertisementVideo = false;
            LastReturnType = ReturnType.Video;
        }
        else if (m_IsIn_InterstitialAD)
        {//游戏从插屏广告界面返回
            if (m_OnInterstitialADFinish != null)
            {
                m_OnInterstitialADFinish(true);
                m_OnInterstitialADFinish = null;
            }
            m_IsIn_InterstitialAD = false;

            LastReturnType = ReturnType.InterstitialAD;
        }
        else
        {
            LastReturnType = ReturnType.None;
        }
    }

    public static void AddVideoStateChangedListener(Action<bool> onVideoStateChanged)
    {
        AddVideoStateChangedListener("null", onVideoStateChanged);
    }

    public static void AddVideoStateChangedListener(string key, Action<bool> onVideoStateChanged)
    {
        UnitySingleton<AdManager>.Instance.m_ADStateChecker.AddVideoListener(key, onVideoStateChanged);
    }

    public static void RemoveVideoStateChangedListener(Action<bool> onVideoStateChanged)
    {
        RemoveVideoStateChangedListener("null", onVideoStateChanged);
    }

    /// <summary>
    /// Removal never goes through Instance; if no manager exists, it has no listeners to remove.
    /// </summary>
    public static void RemoveVideoStateChangedListener(string key, Action<bool> onVideoStateChanged)
    {
        if (UnitySingleton<AdManager>.InstanceNotAutoCreate != null)
        {
            UnitySingleton<AdManager>.InstanceNotAutoCreate.m_ADStateChecker.RemoveVideoListener(key, onVideoStateChanged);
        }
    }

    public static void AddInterstitialADChangedListener(Action<bool> onInterstitialADChanged)
    {
        AddInterstitialADChangedListener("null", onInterstitialADChanged);
    }

    public static void AddInterstitialADChangedListener(string key, Action<bool> onInterstitialADChanged)
    {
        UnitySingleton<AdManager>.Instance.m_ADStateChecker.AddInterstitialADListener(key, onInterstitialADChanged);
    }

    public static void RemoveInterstitialADChangedListener(Action<bool> onInterstitialADChanged)
    {
        RemoveInterstitialADChangedListener("null", onInterstitialADChanged);
    }

    public static void RemoveInterstitialADChangedListener(string key, Action<bool> onInterstitialADChanged)
    {
        if (UnitySingleton<AdManager>.InstanceNotAutoCreate != null)
        {
            UnitySingleton<AdManager>.InstanceNotAutoCreate.m_ADStateChecker.RemoveInterstitialADListener(key, onInterstitialADChanged);
        }
    }

    public static bool CanShowBannerAD()
    {
        return SDKManager.Instance.IsCanShowBanner();
    }

    public static void ShowOrHideBannerAD(bool active)
    {
        // The banner is always placed at the bottom.
        SDKManager.Instance.ShowOrHideBannerAD(active, SDKTargetLayout.ADPOS_BOTTOM);
        Debuger.Log(string.Format("try {0}Banner广告", active ? "显示" : "关闭"));
    }

    public static bool CanShowInterstitialAD()
    {
        return CanShowInterstitialAD("null");
    }

    public static bool CanShowInterstitialAD(string param)
    {
        if (m_IsPause)
        {
            return false;
        }
        return SDKManager.Instance.IsCanShowInterstitialAD(param);
    }

    public static void ShowInterstitialAD(Action<bool> onFinish = null)
    {
        ShowInterstitialAD("null", 0, 0, onFinish);
    }

    /// <summary>
    /// param, cd and timeCD go straight to the SDK. A call made while an interstitial is in
    /// progress is ignored, and onFinish is not called. The timer starts before the SDK is asked
    /// and is stopped again if the SDK refuses.
    /// </summary>
    public static void ShowInterstitialAD(string param, int cd, int timeCD, Action<bool> onFinish = null)
    {
        if (m_IsIn_InterstitialAD)
        {
            Debuger.Log("插屏广告正在播放中");
            return;
        }

        m_StartCheck = true;
        m_Timer = 0f;

        if (SDKManager.Instance.ShowInterstitialAD(param, cd, timeCD))
        {
            m_OnInterstitialADFinish = onFinish;
            m_IsIn_InterstitialAD = true;
        }
        else
        {
            m_StartCheck = false;
        }
    }

    public static bool CanWatchVideoAD()
    {
        return CanWatchVideoAD("null");
    }

    public static bool CanWatchVideoAD(string param)
    {
        if (m_IsPause)
        {
            return false;
        }
        return SDKManager.Instance.IsCanPlayVideo(param);
    }

    public static void WatchVideoAD(Action<bool> onFinish = null)
    {
        WatchVideoAD("null", onFinish);
    }

    public static void WatchVideoAD(string param, Action<bool> onFinish = null)
    {
        if (m_IsIn_AdvertisementVideo)
        {
            Debuger.Log("视频广告正在播放中");
            return;
        }
        // Both locals are declared before assignment so the handlers can refer to onVideoComplete
        // to unsubscribe it. The completion handler reports true and the failure handler reports
        // false. Each one removes the completion handler, passes null to VideoPlayFailed and
        // clears the busy flag.
        Action onVideoComplete = null;
        Action OnDialogClose = null;
        onVideoComplete = delegate ()
        {
            if (onFinish != null)
            {
                onFinish(true);
            }

            SDKManager.Instance.PlayVideoComplete -= onVideoComplete;
            SDKManager.Instance.VideoPlayFailed(null);
            m_IsIn_AdvertisementVideo = false;
        };
        OnDialogClose = delegate ()
        {
            if (onFinish != null)
            {
                onFinish(false);
            }

            SDKManager.Instance.PlayVideoComplete -= onVideoComplete;
            SDKManager.Instance.VideoPlayFailed(null);
            m_IsIn_AdvertisementVideo = false;
            Debuger.Log("广告显示失败");
        };

        Debuger.Log("try 显示视频广告");
        SDKManager.Instance.PlayVideoComplete += onVideoComplete;
        SDKManager.Instance.VideoPlayFailed(OnDialogClose);
        m_IsIn_AdvertisementVideo = true;
        if (SDKManager.Instance.ShowRewardVideo(param))
        {
            Debuger.Log("调用显示广告");
        }
        else
        {
            // If the SDK refuses, the registration is undone and onFinish(false) is called right
            // away, before this method returns.
            m_IsIn_AdvertisementVideo = false;
            SDKManager.Instance.PlayVideoComplete -= onVideoComplete;
            SDKManager.Instance.VideoPlayFailed(null);
            if (onFinish != null)
            {
                onFinish(false);
            }
        }
    }
}

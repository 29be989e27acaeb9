/*
 * Keeps per-key listener lists for video and interstitial ad availability, and notifies them when
 * a check runs. Callers register delegates under a key. CheckVideo or CheckInterstitialAD then
 * asks AdManager whether the ad for that key can be shown, passing the same key on as the query
 * parameter. The key's delegates are invoked either on every call or only when the answer differs
 * from the last one stored. Video and interstitial listeners live in separate dictionaries, so the
 * same key can be used for both without clashing.
 */
using System;
using System.Collections.Generic;

public class ADStateChecker
{
    /// <summary>
    /// Maps each key to its listener record. The record is a class, so _DoAdd changes the stored
    /// instance in place rather than a copy.
    /// </summary>
    private Dictionary<string, CheckCallbackInfo> m_VideoStateChangedCallbackDic = new Dictionary<string, CheckCallbackInfo>();

    private Dictionary<string, CheckCallbackInfo> m_InterstitialADChangedCallbackDic = new Dictionary<string, CheckCallbackInfo>();

    public void AddVideoListener(string key, Action<bool> onStateChanged)
    {
        _DoAdd(key, onStateChanged, m_VideoStateChangedCallbackDic);
    }

    public void AddInterstitialADListener(string key , Action<bool> onStateChanged)
    {
        _DoAdd(key, onStateChanged, m_InterstitialADChangedCallbackDic);
    }

    public void RemoveVideoListener(string key, Action<bool> onStateChanged)
    {
        _DoRemove(key, onStateChanged, m_VideoStateChangedCallbackDic);
    }

    public void RemoveInterstitialADListener(string key, Action<bool> onStateChanged)
    {
        _DoRemove(key, onStateChanged, m_InterstitialADChangedCallbackDic);
    }

    /// <summary>
    /// Adding the same delegate twice under one key makes it fire twice per notification, and
    /// removing it once leaves one copy registered.
    /// </summary>
    private void _DoAdd(string key , Action<bool> onStateChanged , Dictionary<string, CheckCallbackInfo> dic)
    {       
        if (dic.ContainsKey(key))
        {
            var callback = dic[key];
            callback.onStateChanged += onStateChanged;
        }
        else
        {
            CheckCallbackInfo callback = new CheckCallbackInfo();
            callback.onStateChanged += onStateChanged;
            dic.Add(key, callback);
        }
    }

    /// <summary>
    /// Unknown keys are ignored. Once the last delegate is removed, the key's record is dropped
    /// along with its remembered state, so a later re-add starts again from false.
    /// </summary>
    private void _DoRemove(string key,Action<bool> onStateChanged, Dictionary<string, CheckCallbackInfo> dic)
    {
        CheckCallbackInfo info;
        if(dic.TryGetValue(key, out info))
        {
            info.onStateChanged -= onStateChanged;
            if(info.onStateChanged == null)
            {
                dic.Remove(key);
            }
        }
    }

    public bool CheckVideo(bool checkLastState,string key)
    {
        bool canWatch = AdManager.CanWatchVideoAD(key);
        CheckCallbackInfo checkInfo;
        if(m_VideoStateChangedCallbackDic.TryGetValue(key , out checkInfo))
        {
            // && binds tighter than ||. With checkLastState false the listeners fire on every
            // call; with true they fire only on a change. Because lastCheckState starts false, the
            // first periodic check of a new key notifies only if the ad is available.
            if (checkLastState && canWatch != checkInfo.lastCheckState || !checkLastState)
            {
                checkInfo.lastCheckState = canWatch;
                if (checkInfo.onStateChanged != null)
                {
                    checkInfo.onStateChanged(canWatch);
                }
            }
        }
        // The availability is returned even when no listener is registered for the key.
        return canWatch;
    }

    public bool CheckInterstitialAD(bool checkLastState,string key)
    {
        bool canWatch = AdManager.CanShowInterstitialAD(key);
        CheckCallbackInfo checkInfo;
        if (m_InterstitialADChangedCallbackDic.TryGetValue(key, out checkInfo))
        {
            if (checkLastState && canWatch != checkInfo.lastCheckState || !checkLastState)
            {
                checkInfo.lastCheckState = canWatch;
                if (checkInfo.onStateChanged != null)
                {
                    checkInfo.onStateChanged(canWatch);
                }
            }
        }
        return canWatch;
    }

    class CheckCallbackInfo
    {
        public Action<bool> onStateChanged;
        public bool lastCheckState;
    }
}

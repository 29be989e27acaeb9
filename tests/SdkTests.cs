// Ads, the platform SDK and analytics: the game boots on a platform, the host plays the native
// plug-in's part (ads ready, callbacks by SendMessage to "(singleton)SDKManager", app pauses).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SDK;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots the game through Host on one platform, drives SDKManager and AdManager, and
/// checks what AndroidJavaObject recorded. Its calls list holds each native method name with its
/// arguments in call order. Its ready set names the queries that answer true. Its initResult is set
/// before a boot that reads it.
/// </summary>
public class SdkTests : GameTest
{
    /// <summary>
    /// Desktop stands for a platform with no SDK subclass of its own; the first theory row shows
    /// such a boot yields a plain SDKManager.
    /// </summary>
    const RuntimePlatform Android = RuntimePlatform.Android, IPhone = RuntimePlatform.IPhonePlayer, Desktop = RuntimePlatform.LinuxPlayer;

    /// <summary>
    /// Returns the component found on the named singleton object, so the runtime type of the result
    /// shows which platform subclass the boot created.
    /// </summary>
    static SDKManager Boot(RuntimePlatform platform)
    {
        Host.Configure(platform: platform);
        Host.LoadNow(0);
        return Sdk.GetComponent<SDKManager>();
    }
    /// <summary>
    /// Callbacks are delivered to this exact name, so Boot, Native and every callback test depend
    /// on it.
    /// </summary>
    static GameObject Sdk => GameObject.Find("(singleton)SDKManager");
    /// <summary>
    /// Plays the native plug-in's part by sending the callback name with a string argument to the
    /// singleton, as the plug-in would.
    /// </summary>
    static void Native(string callback, string arg) => Host.SendMessage(Sdk, callback, arg);
    static string[] Calls() => AndroidJavaObject.calls.Select(c => c.method).ToArray();
    static int Count(string method) => AndroidJavaObject.calls.Count(c => c.method == method);
    /// <summary>
    /// LINQ Last with a predicate throws when the method was never called, so a missing native call
    /// fails the test there.
    /// </summary>
    static object[] Last(string method) => AndroidJavaObject.calls.Last(c => c.method == method).args;
    /// <summary>
    /// Adds or removes query names in the ready set; for example, Ready(false, "IsRewardVideoSuc")
    /// makes the next video poll answer false.
    /// </summary>
    static void Ready(bool ready, params string[] queries) { foreach (var q in queries) if (ready) AndroidJavaObject.ready.Add(q); else AndroidJavaObject.ready.Remove(q); }

    // Job 1
    [Theory]
    [InlineData(Desktop, typeof(SDKManager), new string[0])]
    [InlineData(Android, typeof(SDK_Android), new[] { "InitGameSDK", "OpenPush" })]
    [InlineData(IPhone, typeof(SDK_IOS), new string[0])]
    public void TheBootPicksThePlatformsSdkAndADestroyedOneIsGoneForGood(RuntimePlatform platform, Type type, string[] native)
    {
        // Set before Boot because initialisation reads it; with "ads,stats" only the Android boot
        // reports the "stats" module as on.
        AndroidJavaObject.initResult = "ads,stats";
        var sdk = Boot(platform);
        Assert.Equal(type, sdk.GetType());
        Assert.Same(sdk, SDKManager.Instance);
        // Only Android calls the native side at boot, and it calls exactly InitGameSDK and then
        // OpenPush.
        Assert.Equal(native, Calls());
        Assert.Equal(platform == Android, sdk.CheckSingleSDKState("stats"));
        UnityEngine.Object.Destroy(sdk.gameObject);
        // Unity runs Destroy at the end of the frame, so a step must pass before Instance reads
        // null.
        Host.Step();
        Assert.Null(SDKManager.Instance);
    }

    [Fact]
    public void AnSdkManagerPlacedInTheFirstSceneIsKeptAcrossLoads()
    {
        // With no Boot, adding the component alone is enough to set Instance.
        var placed = new GameObject("SDK").AddComponent<SDKManager>();
        Assert.Same(placed, SDKManager.Instance);
        Host.LoadNow(1);
        Assert.Same(placed, SDKManager.Instance);
    }

    // Job 2
    [Fact]
    public void PollingTellsListenersWhenAnAdComesOrGoesAndANowCheckAsksTheSdk()
    {
        Boot(Android);
        var video = new List<bool>();
        var inter = new List<bool>();
        Action<bool> onVideo = video.Add, onInter = inter.Add;
        // Removing onVideo later without a key stops its callbacks, and onInter is removed with
        // "null", so the keyless overloads use the key "null".
        AdManager.AddVideoStateChangedListener("null", onVideo);
        AdManager.AddInterstitialADChangedListener(onInter);
        // The poll at 3 seconds sees the same not-ready answer as the start, so nobody hears
        // anything; only a change is reported.
        Host.Seconds(3.5f);
        Assert.Empty(video.Concat(inter));
        Ready(true, "IsRewardVideoSuc", "IsInterstitialADSuc");
        // This spans the poll at 6 seconds, which sees both ads newly ready.
        Host.Seconds(3);
        Assert.Equal(new[] { true }, video);
        Assert.Equal(new[] { true }, inter);
        // A now-check asks the SDK and tells listeners even without a change, which is why video
        // gains a second true; the interstitial now-check does the same for inter.
        Assert.True(AdManager.CheckVideoStateNow());
        Assert.True(AdManager.CheckInterstitialADStateNow());
        Assert.Equal(new[] { true, true }, video);
        Ready(false, "IsRewardVideoSuc");
        Host.Seconds(3);
        // At the 9.5-second poll only the video answer changed, so only video hears, with false.
        Assert.Equal(new[] { true, true, false }, video);
        Assert.Equal(new[] { true, true }, inter);
        AdManager.RemoveVideoStateChangedListener(onVideo);
        AdManager.RemoveInterstitialADChangedListener("null", onInter);
        Ready(true, "IsRewardVideoSuc");
        Ready(false, "IsInterstitialADSuc");
        Host.Seconds(3);
        // After removal nothing more is heard, yet the now-checks below still return the SDK's
        // current answers.
        Assert.Equal(3, video.Count);
        Assert.Equal(2, inter.Count);
        Assert.True(AdManager.CheckVideoStateNow());
        Assert.False(AdManager.CheckInterstitialADStateNow());
        Assert.Empty(Host.exceptions);
    }

    // Job 3: an ad the plug-in shows covers the game (the app pauses) until the player comes back.
    [Fact]
    public void ShowRequestsReachTheSdkAndTheirEndsRunTheCallbacks()
    {
        Boot(Android);
        AdManager.ShowOrHideBannerAD(true);
        AdManager.ShowOrHideBannerAD(false);
        // Hiding leaves the show call's arguments as the last ones and adds exactly one hide call.
        Assert.Equal(new object[] { "bottom" }, Last("ShowBottomADBannar"));
        Assert.Equal(1, Count("HiddenBottomADBannar"));

        var inter = new List<bool>();
        AdManager.ShowInterstitialAD("level_end", 2, 30, inter.Add);
        Assert.Equal(new object[] { "level_end", 2, 30 }, Last("ShowInterstitialAD"));
        // The pause comes within a second of the show, so it counts as the ad covering the game,
        // and resuming ends the interstitial with true.
        Host.ApplicationPause(true);
        Host.Seconds(2);
        Host.ApplicationPause(false);
        Assert.Equal(new[] { true }, inter);
        Assert.Equal(AdManager.ReturnType.InterstitialAD, AdManager.LastReturnType);

        var videos = new List<bool>();
        AdManager.WatchVideoAD("revive", videos.Add);
        Assert.Equal(new object[] { "revive" }, Last("ShowRewardVideo"));
        // onVideoComplete ends the pending video with true; the keyless WatchVideoAD below sends
        // the key "null".
        Native("onVideoComplete", "revive");
        AdManager.WatchVideoAD(videos.Add);
        Assert.Equal(new object[] { "null" }, Last("ShowRewardVideo"));
        Native("onVideoFailed", "");
        Assert.Equal(new[] { true, false }, videos);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void WhereNoAdCanBeShownTheVideoEndsFalseAtOnceAndTheInterstitialNeverEnds()
    {
        // On Desktop no ad can be shown, so each WatchVideoAD ends false at once, which gives two
        // falses. The interstitial callback is never called, even across a pause.
        Boot(Desktop);
        var ends = new List<bool>();
        Assert.False(AdManager.CanWatchVideoAD());
        AdManager.WatchVideoAD("revive", ends.Add);
        AdManager.WatchVideoAD("revive", ends.Add);
        AdManager.ShowInterstitialAD(ends.Add);
        Host.Seconds(2);
        Host.ApplicationPause(true);
        Host.ApplicationPause(false);
        Assert.Equal(new[] { false, false }, ends);
        Assert.Equal(AdManager.ReturnType.None, AdManager.LastReturnType);
    }

    // Job 4: a level entered from the picker, finished, then retried from the result window.
    [Fact]
    public void LevelEventsAndPlayerPropertiesReachTheNativeSideFromTheGamesOwnCalls()
    {
        Boot(Android);
        // Each one-second wait lets the previous tap's screen change finish before the next object
        // is looked up.
        Host.Seconds(1);
        Host.Tap(GameObject.Find("StartButton"));
        Host.Seconds(1);
        Host.Tap(UnityEngine.Object.FindObjectsOfType<StageIcon>().First(i => i.GetIndex() == 1).gameObject);
        Host.Seconds(1);
        Host.Tap(UnityEngine.Object.FindObjectsOfType<StageItem>().First(i => i.GetDifficulty() == GameDifficulty.Easy).gameObject);
        Host.Seconds(1);
        // Entering level 1 from the picker on Easy sends Level_Enter with isEnter "list" and
        // isFirst true.
        Assert.Equal(new object[] { "Level_Enter", "{\"level\":1,\"isPass\":0,\"isEnter\":\"list\",\"isFirst\":true,\"mode\":\"Easy\"}" }, Last("SendFlurryEvent"));

        var ring = GameObject.Find("CircleRing(Clone)");
        // Each cube is placed at a point half a unit up in the ring's local space, and the ring's
        // OnTriggerEnter2D is sent directly with the cube's collider. This completes the level
        // without playing it.
        foreach (var cube in UnityEngine.Object.FindObjectsOfType<Cube>())
        {
            cube.transform.position = ring.transform.TransformPoint(Vector3.up * 0.5f);
            Host.SendMessage(ring, "OnTriggerEnter2D", cube.GetComponent<Collider2D>());
        }
        Host.Seconds(3);
        var level = LevelCtr.instance;
        var complete = (string)Last("SendFlurryEvent")[1];
        // The time must start with a digit from 1 to 9, so it is non-zero. It is then replaced by
        // T, and the pattern also matches decimals and exponents, so the rest of the JSON can be
        // compared exactly with the star count and steps read from LevelCtr.
        Assert.Matches("\"time\":[1-9]", complete);
        Assert.Equal($"{{\"level\":1,\"isSuccess\":\"success\",\"isFirst\":true,\"star\":{level.scoreInfo.starCounts},\"steps\":{level.levelStepsUsed},\"time\":T,\"mode\":\"Easy\"}}",
            Regex.Replace(complete, "\"time\":[0-9.E+-]+", "\"time\":T"));
        var saved = LevelScoreMgr.Instance;
        // Each SendProperty call's arguments are joined with commas. Exactly three calls are
        // expected, in this order: level, passed-level count and star total, each ending in 0.
        Assert.Equal(new[] { "Level,1,0", $"Level_num,{saved.GetTotalPassedLevels()},0", $"Star,{saved.GetTotalStars()},0" },
            AndroidJavaObject.calls.Where(c => c.method == "SendProperty").Select(c => string.Join(",", c.args)));

        // Retrying from the result window re-enters the same level, so the new Level_Enter has
        // isEnter "success_re" and isFirst false.
        Host.Tap(UnityEngine.Object.FindObjectOfType<PanelGameCompleted>().transform.Find("Bottom/Retry").gameObject);
        Host.Seconds(1);
        Assert.Equal("Level_Enter", Last("SendFlurryEvent")[0]);
        Assert.Contains("\"isEnter\":\"success_re\",\"isFirst\":false", (string)Last("SendFlurryEvent")[1]);
        Assert.Empty(Host.exceptions);
    }

    // Job 5
    [Fact]
    public void TheOtherCallsReachTheNativeSideOnAndroid()
    {
        var sdk = Boot(Android);
        Assert.Equal(SystemInfo.operatingSystem, sdk.GetOSVersion());
        Assert.Equal(Application.version, sdk.GetAppVersion());
        Assert.False(sdk.GetPushState());
        sdk.ClosePush();
        sdk.SendEMail("dev@example.com", "Hello", "Body");
        sdk.TurnToRate();
        // On Android every call here reaches the native side once, after the two boot calls and in
        // call order. The mail call goes to SendAndroidEMail with its three arguments.
        Assert.Equal(new[] { "InitGameSDK", "OpenPush", "GetOSVersion", "GetAppVersion", "GetPushState", "ClosePush", "SendAndroidEMail", "TurnToRate" }, Calls());
        Assert.Equal(new object[] { "dev@example.com", "Hello", "Body" }, Last("SendAndroidEMail"));
    }

    [Fact]
    public void OnIPhoneTheCodesOwnFallbacksAnswerAndMailAndRatingOpenUrls()
    {
        // On iPhone the answers come from Unity's own values and no native call is made. Mail
        // opens a mailto URL with the subject escaped, so "Hello there" becomes Hello%20there.
        // Rating opens the store URL built from SDK_IOS.AppStoreID.
        var sdk = Boot(IPhone);
        Assert.Equal(SystemInfo.operatingSystem, sdk.GetOSVersion());
        Assert.Equal(Application.version, sdk.GetAppVersion());
        Assert.Equal(1, sdk.GetEnterType());
        sdk.SendEMail("dev@example.com", "Hello there", "Body");
        Assert.Equal("mailto:dev@example.com?subject=Hello%20there&body=Body", Application.lastOpenedURL);
        sdk.TurnToRate();
        Assert.Equal("itms-apps://itunes.apple.com/app/id" + SDK_IOS.AppStoreID, Application.lastOpenedURL);
        Assert.False(AdManager.CanWatchVideoAD());
        Assert.Empty(AndroidJavaObject.calls);
    }

    [Theory]
    [InlineData("{\"OpenBanner\":\"10003\",\"RevivePerLevel\":\"5\"}", 2)]
    [InlineData("{\"OpenBanner\":", -1)]
    [InlineData("", -1)]
    public void TheServersAdConfigIsHandedOnParsedOrAsNull(string json, int entries)
    {
        Boot(Android);
        var got = new List<Dictionary<string, string>>();
        Action<Dictionary<string, string>> listener = got.Add;
        // The event is static, so the listener is removed in finally to keep it from hearing other
        // tests.
        SDKManager.onSDKReceiveServerConfig += listener;
        try { Native("GetAdServerConfig", json); }
        finally { SDKManager.onSDKReceiveServerConfig -= listener; }
        // The event fires exactly once whether parsing worked or not.
        Assert.Single(got);
        Assert.Equal(entries, got[0]?.Count ?? -1);
        if (entries > 0) Assert.Equal("10003", got[0]["OpenBanner"]);
    }

    [Fact]
    public void APurchaseStaysUnpaidUntilTheNativeSideSaysSo()
    {
        var sdk = Boot(Android);
        var results = new List<(string, bool)>();
        sdk.PayCallBack = (id, paid) => results.Add((id, paid));
        // The request returns true at once and sends JSON starting with Product_Id and
        // developerPayload. No result arrives until a native callback comes: PayFailed carries the
        // product id and reports false, and PaySuc carries JSON and reports true and passes its
        // purchaseToken to DoOrder.
        Assert.True(sdk.PurchaseProductWithIndentifier("coins_100"));
        Assert.StartsWith("{\"Product_Id\":\"coins_100\",\"developerPayload\":\"", (string)Last("PurchaseProductWithIndentifier")[0]);
        Host.Seconds(5);
        Assert.Empty(results);
        Native("PayFailed", "coins_100");
        Native("PaySuc", "{\"productId\":\"coins_100\",\"purchaseToken\":\"token-1\"}");
        Assert.Equal(new[] { ("coins_100", false), ("coins_100", true) }, results);
        Assert.Equal(new object[] { "token-1" }, Last("DoOrder"));
    }

    // Rules: AdManager's timing and state
    [Fact]
    public void AnInterstitialWithNoPauseWithinASecondCountsAsNotShownAndFrees()
    {
        Boot(Android);
        var ends = new List<bool>();
        AdManager.ShowInterstitialAD(ends.Add);
        // Trace: the show at 0 s blocks later shows, including the one at 0.9 s. The one at 1.1 s
        // goes through because the first saw no pause within a second. That first callback is
        // never called, not even with false.
        AdManager.ShowInterstitialAD(ends.Add);
        Assert.Equal(1, Count("ShowInterstitialAD"));
        Host.Seconds(0.9f);
        AdManager.ShowInterstitialAD(ends.Add);
        Assert.Equal(1, Count("ShowInterstitialAD"));
        Host.Seconds(0.2f);
        AdManager.ShowInterstitialAD(ends.Add);
        Assert.Equal(2, Count("ShowInterstitialAD"));
        Host.Seconds(0.5f);
        // This pause comes 0.5 s after the 1.1 s show, so resuming ends that show with true. The
        // later pause and resume, with nothing pending, leave LastReturnType at None.
        Host.ApplicationPause(true);
        Host.Seconds(0.5f);
        Host.ApplicationPause(false);
        Host.Seconds(1.5f);
        Host.ApplicationPause(true);
        Host.ApplicationPause(false);
        Assert.Equal(new[] { true }, ends);
        Assert.Equal(AdManager.ReturnType.None, AdManager.LastReturnType);
    }

    [Fact]
    public void APauseThatComesAfterTheSecondFindsTheInterstitialNoLongerShowing()
    {
        Boot(Android);
        var ends = new List<bool>();
        AdManager.ShowInterstitialAD(ends.Add);
        Host.Seconds(1.1f);
        // The pause comes 1.1 s after the show, past the one-second window, so the show is not
        // counted and its callback is not called.
        Host.ApplicationPause(true);
        Host.ApplicationPause(false);
        Assert.Empty(ends);
        Assert.Equal(AdManager.ReturnType.None, AdManager.LastReturnType);
    }

    [Fact]
    public void WhilePausedNoAdIsAvailableAndTheSdkIsNotAsked()
    {
        Boot(Android);
        Ready(true, "IsRewardVideoSuc", "IsInterstitialADSuc");
        Host.ApplicationPause(true);
        // While paused, both checks answer false without asking the native side; after resuming
        // they read the ready answers again.
        Assert.False(AdManager.CanWatchVideoAD());
        Assert.False(AdManager.CanShowInterstitialAD());
        Assert.Equal(0, Count("IsRewardVideoSuc") + Count("IsInterstitialADSuc"));
        Host.ApplicationPause(false);
        Assert.True(AdManager.CanWatchVideoAD());
        Assert.True(AdManager.CanShowInterstitialAD());
    }

    [Fact]
    public void OneVideoAtATimeAndAFinishedOneHearsNoLaterCallback()
    {
        Boot(Android);
        var first = new List<bool>();
        var second = new List<bool>();
        AdManager.WatchVideoAD(first.Add);
        // A second request while one video is pending is dropped, and its callback is never
        // called.
        AdManager.WatchVideoAD(second.Add);
        Assert.Equal(1, Count("ShowRewardVideo"));
        Host.ApplicationPause(true);
        Host.ApplicationPause(false);
        Assert.Equal(AdManager.ReturnType.Video, AdManager.LastReturnType);
        Native("onVideoComplete", "");
        // After the first video ends, a new request is accepted. Its failure reaches only second,
        // and the late onVideoComplete after that reaches nobody.
        AdManager.WatchVideoAD(second.Add);
        Native("onVideoFailed", "");
        Native("onVideoComplete", "");
        Assert.Equal(new[] { true }, first);
        Assert.Equal(new[] { false }, second);
    }

    [Fact]
    public void PollingChecksEveryThreeSecondsTheVideoFirstAndTheInterstitialAFrameLater()
    {
        Boot(Android);
        var heard = new List<(string ad, int frame, float time)>();
        AdManager.AddVideoStateChangedListener(r => heard.Add(("video", Time.frameCount, Time.time)));
        AdManager.AddInterstitialADChangedListener(r => heard.Add(("interstitial", Time.frameCount, Time.time)));
        Ready(true, "IsRewardVideoSuc", "IsInterstitialADSuc");
        // Ready from the start, the first poll comes at 3 s. Video is heard first, within the
        // frame step after 3 s, and interstitial one frame later. The next change is heard only at
        // the 6-second poll.
        Host.Seconds(2.9f);
        Assert.Empty(heard);
        Host.Seconds(0.2f);
        Assert.Equal(new[] { "video", "interstitial" }, heard.Select(h => h.ad));
        Assert.Equal(heard[0].frame + 1, heard[1].frame);
        Assert.InRange(heard[0].time, 3f, 3.02f);
        Ready(false, "IsRewardVideoSuc", "IsInterstitialADSuc");
        Host.Seconds(2.8f);
        Assert.Equal(2, heard.Count);
        Host.Seconds(0.2f);
        Assert.Equal(4, heard.Count);
    }

    [Fact]
    public void InitFailureLeavesTheNativeSideUnused()
    {
        // A null initResult makes init fail. After that, even a ready video is reported as
        // unplayable and unshowable, and no call after InitGameSDK reaches the native side, not
        // even OpenPush.
        AndroidJavaObject.initResult = null;
        var sdk = Boot(Android);
        Ready(true, "IsRewardVideoSuc");
        Assert.False(sdk.IsCanPlayVideo("null"));
        Assert.False(sdk.ShowRewardVideo("null"));
        Assert.Equal(new[] { "InitGameSDK" }, Calls());
    }

    // Rules: ADStateChecker's change detection, per key
    [Theory]
    [InlineData("IsRewardVideoSuc")]
    [InlineData("IsInterstitialADSuc")]
    public void TheCheckerTellsAKeysListenersOfChangesWhenPollingAndAlwaysWhenAsked(string query)
    {
        Boot(Android);
        var checker = new ADStateChecker();
        bool video = query == "IsRewardVideoSuc";
        Action<string, Action<bool>> add = video ? checker.AddVideoListener : checker.AddInterstitialADListener;
        Action<string, Action<bool>> remove = video ? checker.RemoveVideoListener : checker.RemoveInterstitialADListener;
        // The bool chooses the mode. True is polling and tells the key's listeners only when the
        // answer changed. False is an asked check and tells them every time. Either way the result
        // is the SDK's answer.
        Func<bool, string, bool> check = video ? checker.CheckVideo : checker.CheckInterstitialAD;
        var heard = new List<string>();
        Action<bool> a = r => heard.Add("a" + r), b = r => heard.Add("b" + r);
        add("shop", a);
        // Adding the same listener twice registers it twice, so a is heard twice per notification.
        add("shop", a);
        add("shop", b);
        Assert.False(check(true, "shop"));
        Assert.Empty(heard);
        Ready(true, query);
        // State is kept per key, so this change under "null" reaches nobody and does not stop
        // "shop" from seeing its own change next.
        Assert.True(check(true, "null"));
        Assert.Empty(heard);
        Assert.True(check(true, "shop"));
        Assert.Equal(new[] { "aTrue", "aTrue", "bTrue" }, heard);
        check(true, "shop");
        Assert.Equal(3, heard.Count);
        check(false, "shop");
        Assert.Equal(6, heard.Count);
        // Removing under another key does nothing, and two removals take out both copies of a,
        // leaving only b.
        remove("other", a);
        remove("shop", a);
        remove("shop", a);
        check(false, "shop");
        Assert.Equal("bTrue", heard.Last());
        Assert.Equal(7, heard.Count);
        remove("shop", b);
        // The answer stayed true, yet this polling check reports again. So the key's remembered
        // answer does not survive losing all its listeners.
        add("shop", a);
        check(true, "shop");
        Assert.Equal(new[] { "aTrue" }, heard.Skip(7));
    }
}

/*
 * Reports level analytics through SDKManager.Instance: each level event is built as a key-value
 * dictionary and sent with SendFlurryEvent, while running totals go out as string user properties
 * through SendProperty.
 */
using UnityEngine;
using System.Collections.Generic;
public static class StatisticsHelper
{
    public enum CompleteType
    {
        fail,
        fail_re,
        success,
        success_re
    }
    public enum EnterType
    {
        list,
        fail_re,
        success_re,
        success_next
    }
    /// <summary>
    /// Shared by both event methods and cleared at the start of each, so entries from a previous
    /// call never carry into the next event; the same object is passed to SendFlurryEvent each
    /// time.
    /// </summary>
    static Dictionary<string, object> _TempDic = new Dictionary<string, object>();
    /// <summary>
    /// 完成关卡相关统计
    /// </summary>
    /// <param name="levelID">关卡ID</param>
    /// <param name="stars">获得星星</param>
    /// <param name="completeType">完成类型</param>
    /// <param name="isFirst">是否第一次玩</param>
    /// <param name="usedSteps">使用步数</param>
    public static void CompleteLevel(int levelID,GameDifficulty difficulty, int stars, CompleteType completeType, bool isFirst, int usedSteps, float passLevelTime)
    {
        _TempDic.Clear();
        _TempDic.Add("level" ,levelID);
        // Enum values go out by name, such as success_re or the difficulty's name.
        _TempDic.Add("isSuccess", completeType.ToString());
        _TempDic.Add("isFirst", isFirst);
        _TempDic.Add("star", stars);
        _TempDic.Add("steps", usedSteps);
        _TempDic.Add("time", passLevelTime);
        _TempDic.Add("mode",difficulty.ToString());
        SDKManager.Instance.SendFlurryEvent("Level_Complete", _TempDic);
    }
    /// <summary>
    /// 进入关卡
    /// </summary>
    /// <param name="levelID">关卡ID</param>
    /// <param name="enterType">进入类型</param>
    /// <param name="isFirst">是否第一次玩</param>
    public static void EnterLevel(int levelID,GameDifficulty difficulty, int stars, EnterType enterType, bool isFirst)
    {
        _TempDic.Clear();
        _TempDic.Add("level", levelID);
        // The star count is clamped to 0..3 under the isPass key, so 5 is sent as 3 and -1 as 0.
        _TempDic.Add("isPass", Mathf.Clamp(stars,0,3));
        _TempDic.Add("isEnter", enterType.ToString());
        _TempDic.Add("isFirst", isFirst);
        _TempDic.Add("mode",difficulty.ToString());
        SDKManager.Instance.SendFlurryEvent("Level_Enter", _TempDic);
    }
    /// <summary>
    /// 玩家拥有星级统计
    /// </summary>
    /// <param name="stars">拥有星级（总星数）</param>
    public static void RecordTotalStars(int stars)
    {
        // User properties are sent as strings, so 42 stars goes out as the text 42.
        SDKManager.Instance.SendProperty("Star", stars.ToString(), SDKPropertyType.SetUserProperty);
    }

    /// <summary>
    /// 已完成关卡数量统计
    /// </summary>
    /// <param name="counts">数量</param>
    public static void RecordTotalPassedLevel(int counts)
    {
        SDKManager.Instance.SendProperty("Level_num", counts.ToString(), SDKPropertyType.SetUserProperty);
    }

    /// <summary>
    /// 最近完成/正在玩的关卡
    /// </summary>
    /// <param name="level"></param>
    public static void RecordLastPlayedLevel(int level)
    {
        SDKManager.Instance.SendProperty("Level", level.ToString(), SDKPropertyType.SetUserProperty);
    }
}

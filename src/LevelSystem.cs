/*
 * Tracks the current difficulty and the current level as a 1-based index into that difficulty's
 * ascending list of level IDs, read from LevelScoreMgr. Starting a level, advancing and changing
 * mode update the index, the ID and the per-mode total together before handing index and mode to
 * LevelCtr. Advancing walks Easy, Normal and Hard on the same index before moving to the next
 * index. It also stores how and when a level was entered, opens or closes the stage-select window,
 * and sums stars across difficulties.
 */
using System.Collections.Generic;
using Game.UI;
using System;
using System.Linq;
using UnityEngine;

public abstract class BaseSystem
{
}

public class LevelSystem : BaseSystem
{
    private StatisticsHelper.EnterType m_enterType;
    private float m_enterTime;
    private int m_curlevel;//当前关卡
    /// <summary>
    /// 1-based position in the current mode's sorted ID list; m_curlevel holds the ID found at that
    /// position.
    /// </summary>
    private int m_curlevelIndex = 1;
    /// <summary>
    /// Level count of m_curMode, refreshed by ChangeMode; IsLevelValid and the current-mode
    /// GetLevelIDByIndex check against it.
    /// </summary>
    private int TotalLevels;
    private GameDifficulty m_curMode;
    private int TotalModeCount;
    private List<int> allLevelIDs;
    /// <summary> 字典的key是难度 ，value是按照关卡排序的关卡ID列表 </summary>
    private readonly Dictionary<GameDifficulty, List<int>> sortLevelDict = new Dictionary<GameDifficulty, List<int>>();
    private readonly GameDifficulty[] modeSorts = new GameDifficulty[] { GameDifficulty.Easy, GameDifficulty.Normal, GameDifficulty.Hard };
    /// <summary>
    /// Cycle used by isHasNextLevel: Easy to Normal to Hard and back to Easy, where wrapping to
    /// Easy marks a move to the next index.
    /// </summary>
    private readonly Dictionary<GameDifficulty, GameDifficulty> nextModeDict = new Dictionary<GameDifficulty, GameDifficulty>()
    {
        { GameDifficulty.Easy, GameDifficulty.Normal },
        { GameDifficulty.Normal, GameDifficulty.Hard },
        { GameDifficulty.Hard, GameDifficulty.Easy },
    };

    public LevelSystem()
    {
        m_curMode = GameDifficulty.Easy;
        TotalLevels = LevelScoreMgr.Instance.GetTotalLevelCounts(m_curMode);
        TotalModeCount = Enum.GetNames(typeof(GameDifficulty)).Length;
        allLevelIDs = LevelScoreMgr.Instance.GetLevelIDs(m_curMode).OrderBy(i => i).ToList();//按升序排序
        m_curlevel = GetLevelIDByIndex(m_curlevelIndex);
        sortLevelDict.Add(GameDifficulty.Easy, LevelScoreMgr.Instance.GetLevelIDs(GameDifficulty.Easy).OrderBy(i => i).ToList());
        sortLevelDict.Add(GameDifficulty.Normal, LevelScoreMgr.Instance.GetLevelIDs(GameDifficulty.Normal).OrderBy(i => i).ToList());
        sortLevelDict.Add(GameDifficulty.Hard, LevelScoreMgr.Instance.GetLevelIDs(GameDifficulty.Hard).OrderBy(i => i).ToList());
    }

    /// <summary>
    /// 进入下一关
    /// </summary>
    /// <returns>是否有下一关,若有会自动进入下一关</returns>
    public bool NextLevel()
    {
        // When isHasNextLevel returns true it has already switched mode and index, so the lines
        // below load the new position.
        if (!isHasNextLevel())
        {
            return false;
        }

        if (IsLevelValid(m_curlevelIndex)) //如果存在该关卡  进入下一关
        {
            m_curlevel = GetLevelIDByIndex(m_curlevelIndex);
            LevelCtr.StartLevel(m_curlevelIndex, m_curMode);
            return true;
        }
        else
        {
            Debug.LogFormat("没有关卡{0}", m_curlevel + 1);
        }
        return false;

    }

    /// <summary>
    /// 判断是否有下一关
    /// </summary>
    /// <returns></returns>
    private bool isHasNextLevel()
    {
        // Example: Easy at index 3 moves to Normal at index 3, while Hard at index 3 moves to Easy
        // at index 4 if Easy has at least 4 levels.
        int nextIndex = m_curlevelIndex;
        GameDifficulty nextMode = GetNextMode();
        if (nextMode == GameDifficulty.Easy)//回到简单难度时进入下一关
        {
            nextIndex++;
        }
        
        // The 1-based index fits when it is no larger than the count; otherwise mode and index
        // stay as they were.
        if (sortLevelDict[nextMode].Count >= nextIndex)
        {
            ChangeMode(nextMode);  //更新至下一难度
            m_curlevelIndex = nextIndex;
            return true;
        }
        return false;
    }

    private GameDifficulty GetNextMode()
    {
        return nextModeDict[m_curMode];
    }

    /// <summary>
    /// 进入关卡
    /// </summary>
    /// <param name="levelIndex">关卡索引</param>
    public void StartLevel(int levelIndex)
    {
        if (IsLevelValid(levelIndex))
        {
            m_curlevelIndex = levelIndex;
            m_curlevel = GetLevelIDByIndex(levelIndex);
            LevelCtr.StartLevel(m_curlevelIndex, m_curMode);
            Debug.LogFormat("进入关卡{0},index{1},难度{2}", m_curlevel, levelIndex, m_curMode);
        }
        else
        {
            Debug.LogFormat("没有index{0}关卡", levelIndex);
        }

    }


    public void StartLevelByID(int levelid)
    {
        // Only the ID changes; index and mode keep their previous values, and LevelCtr receives
        // the ID alone.
        m_curlevel = levelid;
        LevelCtr.StartLevel(m_curlevel);
    }
    /// <summary> 设置当前模式 </summary>
    public void SetDifficulty(GameDifficulty _difficulty)
    {
        ChangeMode(_difficulty);
    }

    /// <summary> 改变模式 </summary>
    public GameDifficulty ChangeMode(GameDifficulty _difficulty)
    {
        //当关卡索引超出关卡数量范围时 重置为第一关
        if (!IsLevelValid(m_curlevelIndex))
        {
            m_curlevelIndex = 1;
            m_curlevel = GetLevelIDByIndex(m_curlevelIndex);
        }
        // Mode, count and list are replaced only from here on, so the range check above ran
        // against the previous mode's totals.
        m_curMode = _difficulty;
        TotalLevels = LevelScoreMgr.Instance.GetTotalLevelCounts(m_curMode);
        allLevelIDs = LevelScoreMgr.Instance.GetLevelIDs(m_curMode).OrderBy(i => i).ToList();//按升序排序
        return m_curMode;
    }

    /// <summary> 下一种模式 </summary>
    public GameDifficulty NextMode()
    {
        // Steps the enum value by one; a value past TotalModeCount - 1, the number of
        // GameDifficulty names, wraps to Easy, so with three names a value of 3 becomes Easy.
        m_curMode = m_curMode + 1;
        if((int)m_curMode > TotalModeCount - 1 || (int)m_curMode < 0)
        {
            m_curMode = GameDifficulty.Easy;
        }
        return ChangeMode(m_curMode);
    }

    /// <summary> 获取当前模式 </summary>
    public GameDifficulty GetCurrentMode()
    {
        return m_curMode;
    }

    /// <summary> 获取当前关卡ID </summary>
    public int GetCurrentLevel()
    {
        return m_curlevel;
    }

    /// <summary> 获取当前关卡序号 </summary>
    public int GetCurrentLevelIndex()
    {
        return m_curlevelIndex;
    }

    /// <summary> 获取当前模式下关卡总数 </summary>
    public int GetTotalLevels()
    {
        return TotalLevels;
    }

    /// <summary> 获取指定模式下第X关卡ID </summary>
    public int GetLevelIDByIndex(int levelindex, GameDifficulty _difficulty)
    {
        // The index is 1-based: with 10 IDs, index 10 returns element 9, and index 11 logs an
        // error and returns -1.
        if (sortLevelDict[_difficulty].Count >= levelindex)
        {
            return sortLevelDict[_difficulty][levelindex - 1];
        }
        
        Debug.LogErrorFormat("没有获取到该关卡ID,info: 难度:{0},index:{1}", _difficulty, levelindex);
        return -1;
    }

    ///<summary>获取当前难度模式下第X关卡ID</summary>
    public int GetLevelIDByIndex(int levelindex)
    {
        // Unlike the overload above, an index past TotalLevels, or a null list, yields 1 instead
        // of -1; with 20 levels, index 21 gives 20 > 19 and returns 1.
        int index = levelindex - 1;
        if (index > TotalLevels - 1)
        {
            Debug.LogFormat("关卡索引超出范围,Mode{0},TotalLevel{1},index{2}", m_curMode, TotalLevels, index);
            return 1;
        }
        else
        {
            return allLevelIDs == null ? 1 : allLevelIDs[index];
        }
    }
    
    //获取全部关卡ID
    public List<int> GetAllLevelsID()
    {
        return allLevelIDs;
    }
    
    /// <summary>
    /// 获取大关卡的总星星数
    /// </summary>
    /// <returns></returns>
    public int GetTotalStarsInBigLevel(int levelindex)
    {
        // Each difficulty's count is floored at 0 before summing, so counts of 3, -1 and 2 give 5.
        int easyNum = LevelScoreMgr.Instance.GetStarCounts(levelindex, GameDifficulty.Easy);
        if (easyNum < 0 )
            easyNum = 0;
        int normalNum = LevelScoreMgr.Instance.GetStarCounts(levelindex,GameDifficulty.Normal);
        if (normalNum < 0)
            normalNum = 0;
        int hardNum = LevelScoreMgr.Instance.GetStarCounts(levelindex, GameDifficulty.Hard);
        if (hardNum < 0)
            hardNum = 0;
        return easyNum + normalNum + hardNum;
    }
    /// <summary>
    /// 关卡索引是否有效
    /// </summary>
    /// <param name="_levelIndex"></param>
    /// <returns></returns>
    public bool IsLevelValid(int _levelIndex)
    {
        return TotalLevels >= 0 && _levelIndex >= 0 && _levelIndex <= TotalLevels;
    }

    /// <summary> 预加载选关界面 </summary>
    public void PreLoadStage()
    {
        UIManager.Instance.PreLoadWindow<PanelStageScrollSelect>();
    }

    /// <summary> 显示选关界面 </summary>
    public void ShowStage(int levelIndex = -1, bool show = true)
    {
        if (show)
        {
            UIManager.Instance.ShowWindow<PanelStageScrollSelect>();
        }
        else
        { 
            // Starting the level and showing the gameplay window wait for the hide to finish,
            // through this callback.
            UIManager.Instance.HideWindow<PanelStageScrollSelect>(delegate
            {
                // The default index of -1 fails IsLevelValid, so StartLevel only logs, though
                // PanelGamePlay is still shown.
                AppSystem.GetSystem<LevelSystem>().StartLevel(levelIndex);
                UIManager.Instance.ShowWindow<PanelGamePlay>(true);
            });
        }
    }

    /// <summary>
    /// 设置进入类型
    /// </summary>
    /// <param name="enterType"></param>
    /// <param name="EnterTime"></param>
    public void SetEnterType(StatisticsHelper.EnterType enterType,float EnterTime)
    {
        // PanelGameCompleted reads both back: the type picks the completion type, and
        // Time.realtimeSinceStartup minus this time is the reported duration, so pass a
        // realtimeSinceStartup value.
        m_enterType = enterType;
        m_enterTime = EnterTime;
    }
    /// <summary>
    /// 返回进入类型
    /// </summary>
    /// <returns></returns>
    public StatisticsHelper.EnterType GetEnterType()
    {
        return m_enterType;
    }
    /// <summary>
    /// 返回开始游戏时间戳
    /// </summary>
    /// <returns></returns>
    public float GetEnterTime()
    {
        return m_enterTime;
    }
}

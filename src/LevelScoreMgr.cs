/*
 * Keeps per-level progress keyed by level ID in a lazily created singleton. On first access it
 * loads the saved JSON from PlayerPrefs, turning its string keys back into ints. It falls back to
 * an empty table when the save is missing or cannot be read. It then reads the level config asset,
 * a list of lists whose [0][0] is the total level count and whose lists 1 to 3 hold the Easy,
 * Normal and Hard IDs. It adds defaults for missing IDs and unlocks level 1. Setters change the
 * table only in memory, and ScoreToFile writes it back. Queries map an index and difficulty to an
 * ID through LevelHelper and return defaults for unknown IDs.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelScoreMgr
{
    private static LevelScoreMgr instance;

    public static LevelScoreMgr Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new LevelScoreMgr();
                // Loading finishes before the instance is returned, so every caller sees the
                // loaded data.
                instance.InitTotalScoresRecord();  //初始化分数记录
            }

            return instance;
        }
    }
    Dictionary<int, LevelInfo> totalScores;


    /// <summary>
    ///   Key:关卡ID    Value: 关卡信息
    /// </summary>
    public Dictionary<int, LevelInfo> TotalScores
    {
        get
        {
            if(totalScores == null)
            {
                InitTotalScoresRecord();
            }

            return totalScores;
        }
    }


    List<List<int>> levelCounts;     //0:总关卡  1：easy难度的关卡id 2：Normal 关卡ID  3：Hard

    private void InitTotalScoresRecord()
    {
        //从PlayerPrefs 文件中读取存档，然后赋值给 totalScores
        try
        {
            if (PlayerPrefs.HasKey(Defines.PlayerScoreRecord))
            {
                // JSON object keys are strings, so the save is read with string keys and converted
                // here. A non-numeric or duplicate key throws into the catch below, and then all
                // loaded progress is replaced with an empty table.
                Dictionary<string, LevelInfo> levels = JsonMapper.ToObject<Dictionary<string, LevelInfo>>(PlayerPrefs.GetString(Defines.PlayerScoreRecord));
                totalScores = new Dictionary<int, LevelInfo>();
                foreach (var item in levels)
                {
                    TotalScores.Add(int.Parse(item.Key), item.Value);
                }
            }
            else
            {
                totalScores = new Dictionary<int, LevelInfo>();
            }
           
        }
        catch
        {
            totalScores = new Dictionary<int, LevelInfo>();
        }
        // The config read is outside the try, so a missing asset or malformed config throws from
        // here.
        levelCounts = JsonMapper.ToObject<List<List<int>>>(Resources.Load<TextAsset>(Defines.resourcesLevelsPath + Defines.levelConfigName).text);
        int totalLv = levelCounts[0][0];
        // Gaps are filled only when the table has fewer entries than the total. For example, 40
        // saved entries against a total of 45 scans every configured ID and adds default LevelInfo
        // for the unsaved ones. At 45 or more entries, no IDs are checked.
        if (this.totalScores.Count < totalLv)
        {
            //添加新关卡的字段
            for (int i = 1; i < levelCounts.Count; i++)
            {
                List<int> levelIDs = levelCounts[i];
                foreach (var item in levelIDs)
                {
                    if(!totalScores.ContainsKey(item))
                    {
                        totalScores.Add(item, new LevelInfo());
                    }
                }
            }
        }
        // An entry for ID 1 must exist at this point, from either the save or the config. Opening
        // it means the first level is unlocked after every load.
        if (totalScores[1].isOpened == false)
        {
            SetLevelOpen(1);
        }
    }



    /// <summary>
    /// 保存对应关卡的分数，星级
    /// </summary>
    /// <param name="levelID"></param>
    public void SaveScore(int levelID, int _score, int _starsCounts)
    {
        // An unknown ID gets a new entry marked opened and played. For a known ID the score and
        // stars are overwritten even if lower, and its flags are left unchanged.
        if (!TotalScores.ContainsKey(levelID))
        {
            TotalScores.Add(levelID, new LevelInfo { starsCounts = _starsCounts, score = _score, isOpened = true, hasPlayed = true });
        }
        else
        {
            TotalScores[levelID].score = _score;
            TotalScores[levelID].starsCounts = _starsCounts;
        }
    }

    public void ScoreToFile()
    {
        //写进文件

        Dictionary<string, LevelInfo> scoreToSave = new Dictionary<string, LevelInfo>();
        // Keys become strings for JSON. Nothing reaches PlayerPrefs until this method is called.
        foreach (var item in TotalScores)
        {
            scoreToSave.Add(item.Key.ToString(), item.Value);
        }
        string jsonData = JsonMapper.ToJson(scoreToSave); //保存成json数据

        PlayerPrefs.SetString(Defines.PlayerScoreRecord, jsonData);
    }
    /// <summary>
    /// 将关卡解锁功能
    /// </summary>
    /// <param name="levelID"></param>
    public void SetLevelOpen(int levelID)
    {
        // Unknown IDs are ignored without error. The same holds for SetLevelPassed and
        // SetLevelPlayed.
        if(!TotalScores.ContainsKey(levelID))
        {
            return;
        }

        TotalScores[levelID].isOpened = true;
    }

    public void SetLevelPassed(int levelID)
    {
        if (!TotalScores.ContainsKey(levelID))
        {
            return;
        }

        TotalScores[levelID].isPassed = true;
    }

    public void SetLevelPlayed(int levelID)
    {
        if (!TotalScores.ContainsKey(levelID))
        {
            return;
        }

        TotalScores[levelID].hasPlayed = true;
    }


    /// <summary>
    /// 获得所有关卡的数目
    /// </summary>
    /// <returns></returns>
    public int GetTotalLevelCounts()
    {
        return levelCounts[0][0];
    }

    /// <summary>
    /// 获得对应难度的所有关卡的数目
    /// </summary>
    /// <returns></returns>
    public int GetTotalLevelCounts(GameDifficulty gameDifficulty)
    {
        switch (gameDifficulty)
        {
            case GameDifficulty.Easy:
                return levelCounts[1].Count;

            case GameDifficulty.Normal:
                return levelCounts[2].Count;

            case GameDifficulty.Hard:
                return levelCounts[3].Count;
        }

        // Any difficulty value not listed above yields 0.
        return 0;
    }

    /// <summary>
    /// 获得 对应难度 下的所有关卡ID
    /// </summary>
    /// <param name="gameDifficulty"></param>
    /// <returns></returns>
    public List<int> GetLevelIDs(GameDifficulty gameDifficulty)
    {
        switch (gameDifficulty)
        {
            case GameDifficulty.Easy:
                // The config list itself is returned, so a caller that changes it also changes the
                // shared level data.
                return levelCounts[1];

            case GameDifficulty.Normal:
                return levelCounts[2];

            case GameDifficulty.Hard:
                return levelCounts[3];
        }

        return null;
    }


    /// <summary>
    /// 获得玩家已经获得的总星星数量
    /// </summary>
    /// <returns></returns>
    public int GetTotalStars()
    {
        int total = 0;
        foreach (var item in TotalScores)
        {
            // The default -1 for levels with no stars is skipped. For example, stars of 3, -1 and
            // 2 total 5.
            if(item.Value.starsCounts > 0)
            {
                total += item.Value.starsCounts;
            }
        }

        return total;
    }


    /// <summary>
    /// 获得所有星星的数量（没法的关卡包含3个星星）
    /// </summary>
    public int GetTotalMaxStars()
    {
        // Three stars per level. For example, 45 levels give 135.
        return GetTotalLevelCounts()*3;
    }



    /// <summary>
    /// 获得玩家已经缺点了多少个关卡
    /// </summary>
    /// <returns></returns>
    public int GetTotalPassedLevels()
    {
        int total = 0;
        foreach (var item in TotalScores)
        {
            if (item.Value.isPassed)
            {
                total++;
            }
        }

        return total;
    }
    /// <summary>
    /// 根据 关卡ID 拿到 对应信息
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public int GetScore(int index , GameDifficulty gameDifficulty)
    {
        int levelID = LevelHelper.GetLevelID(index, gameDifficulty);
        if (!TotalScores.ContainsKey(levelID))
        {
            return 0;
        }

        return TotalScores[levelID].score;
    }



    /// <summary>
    /// 根据 关卡ID 拿到 星星数量 
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public int GetStarCounts(int index, GameDifficulty gameDifficulty)
    {
        int levelID = LevelHelper.GetLevelID(index, gameDifficulty);
        if (!TotalScores.ContainsKey(levelID))
        {
            // Unknown IDs return -1, the same value a LevelInfo holds before any stars are saved.
            return -1;
        }

        return TotalScores[levelID].starsCounts;
    }

    /// <summary>
    /// 判断是否已经被 体验过！
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public bool HasPlayed(int index, GameDifficulty gameDifficulty)
    {
        int levelID = LevelHelper.GetLevelID(index, gameDifficulty);
        if (!TotalScores.ContainsKey(levelID))
        {
            return false;
        }

        return TotalScores[levelID].hasPlayed;
    }

    /// <summary>
    /// 判断是否被解锁
    /// </summary>
    /// <param name="index"></param>
    /// <param name="gameDifficulty"></param>
    /// <returns></returns>
    public bool IsOpened(int index, GameDifficulty gameDifficulty)
    {
        int levelID = LevelHelper.GetLevelID(index, gameDifficulty);
        if (!TotalScores.ContainsKey(levelID))
        {
            return false;
        }

        return TotalScores[levelID].isOpened;
    }

    /// <summary>
    /// 判断是否完成了关卡
    /// </summary>
    /// <param name="index"></param>
    /// <param name="gameDifficulty"></param>
    /// <returns></returns>
    public bool IsPassed(int index, GameDifficulty gameDifficulty)
    {
        int levelID = LevelHelper.GetLevelID(index, gameDifficulty);
        if (!TotalScores.ContainsKey(levelID))
        {
            return false;
        }

        return TotalScores[levelID].isPassed;
    }



}


/// <summary>
/// 在读取文件时进行数据转化！不要把结构改了！
/// </summary>
public class LevelInfo
{
    public int score;
    /// <summary>
    /// -1 marks that no stars are recorded yet, which GetTotalStars skips when adding up.
    /// </summary>
    public int starsCounts = -1;  //星星数量
    public bool isOpened;
    public bool hasPlayed;
    public bool isPassed;
}

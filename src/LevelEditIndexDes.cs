/*
 * Editor-side holder for the level being built: its difficulty, its index within that difficulty,
 * its shot count and its star thresholds, which SaveScene reads from the object named CurLevelUI.
 * The index is shown in a TextMesh that is refreshed while gizmos are drawn.
 */
using UnityEngine;

public class LevelEditIndexDes : MonoBehaviour
{
    public GameDifficulty gameDifficulty;


    private static LevelEditIndexDes instance;

    public static LevelEditIndexDes Instance
    {
        get
        {
            if (instance == null)
            {
                // Found lazily by object name the first time Instance is read.
                instance = GameObject.Find("CurLevelUI").GetComponent<LevelEditIndexDes>();
            }

            return instance;
        }
    }


    [SerializeField] private int curEditLevelIndex = 1;
    public int steps = 10;

    public float oneStar;

    public float twoStar;

    public float threeStar;

    public TextMesh tm;
    /// <summary>
    /// Starts at -2 so the first gizmo pass sets the text unless the index is also -2.
    /// </summary>
    private int curEditLevelShow = -2;


    void OnDrawGizmos()
    {
        // Rewrites the text only when the index has changed, since gizmos are drawn repeatedly.
        if (curEditLevelShow != curEditLevelIndex)
        {
            curEditLevelShow = curEditLevelIndex;
            tm.text = curEditLevelIndex.ToString();
        }
    }

    /// <summary>
    /// 获得当前关卡索引（结合难度）
    /// </summary>
    /// <returns></returns>
    public int GetCurEditLevelID()
    {
        // Example: index 5 with difficulty value 1 gives 10005.
        return LevelHelper.GetLevelID(curEditLevelIndex, gameDifficulty);
    }


    public void SetLevel(int level)
    {
        // Splits an ID into difficulty and index, the inverse of GetCurEditLevelID.
        gameDifficulty = LevelHelper.GetDifficulty(level);
        curEditLevelIndex = LevelHelper.GetLevelIndex(level);
    }
}

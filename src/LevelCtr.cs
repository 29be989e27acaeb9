/*
 * Runs one level of a cube-pushing ball game. Start reads the level chosen through the static
 * preLoadLevelID, builds its items and cameras, and counts the cubes. PushCube and OnPlayerShoot
 * advance the cube and shot counters, while Update watches for the shots running out. Stars, score
 * and pass state are derived from those counters and sent out as a ScoreInfo through GameResponse
 * events. Both a full clear and a fail wait one second in a coroutine before raising
 * onLevelFinish, and progress is written through LevelScoreMgr on retry and on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelCtr : MonoBehaviour
{
    public int curLevelID = 1;
    /// <summary>
    /// Awake overwrites this static, so the most recently awakened controller is the one reached
    /// through it.
    /// </summary>
    public static LevelCtr instance;

    /// <summary>
    /// Static so it survives the scene load in StartLevel; Start and SceneReset copy it into
    /// curLevelID.
    /// </summary>
    public static int preLoadLevelID = 1;

    public Transform firstShowCamRoot;
    public Camera mainCam;


    public Transform itemsRoot;
    private LevelData curLevelData;

    /// <summary>
    /// Filled once in Start from the balls under itemsRoot; Update polls them to see whether every
    /// ball has stopped.
    /// </summary>
    private List<BallCtr> allBalls = new List<BallCtr>();


    #region 关卡数据

    /// <summary>
    /// Counted once in Start from the level's item types and not reset by SceneReset, since a retry
    /// reuses the same items.
    /// </summary>
    private int totalCubeCounts;

    //当前推过的块数
    private int cubePushed;

    private int currentStars;
    /// <summary>
    /// Fraction of cubes pushed, from 0 to 1, set in SetStars.
    /// </summary>
    private float starsAmount;

    //当前使用过的射击步数
    private int levelStepsMax;
    /// <summary>
    /// Raised by OnPlayerShoot; GetRemainSteps subtracts it from levelStepsMax, which is taken from
    /// the level's sceneData.steps.
    /// </summary>
    public int levelStepsUsed = 0;


    private bool levelPassed;
    private bool levelFailed;
    /// <summary>
    /// Set by a full clear, a fail or the next-level button; once set, neither the fail check in
    /// Update nor the clear check in PushCube runs again until SceneReset.
    /// </summary>
    private bool levelFinish;

    private int score;

    #endregion

    /// <summary>
    /// Kept so ReSetScene can stop a pending finish.
    /// </summary>
    private Coroutine delayFinishLevel;


    /// <summary>
    /// Snapshot handed to the GameResponse events; rebuilt by SceneReset and updated in PushCube
    /// and CheckIfLevelPass.
    /// </summary>
    public ScoreInfo scoreInfo;


    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Restores normal speed in case the previous scene left the time scale changed.
        Time.timeScale = 1;

        curLevelID = preLoadLevelID;

        // The main camera clears only depth, so it keeps the color already in the frame.
        mainCam.clearFlags = CameraClearFlags.Depth;

        // IDs of 0 or below fall back to level 1.
        if (curLevelID <= 0)
            curLevelID = 1;


        curLevelData = LevelHelper.GetLevelData(LevelHelper.GetLevelName(curLevelID));

        // Instantiates one object per stored item under itemsRoot, so the balls collected next
        // exist.
        LevelHelper.InitItems(curLevelData, itemsRoot);

        allBalls.AddRange(itemsRoot.GetComponentsInChildren<BallCtr>());

        //读取数据库关卡数据
        foreach (var type in curLevelData.itemsTypes)
        {
            if (type == ItemsTpye.Cube)
                totalCubeCounts++;
        }

        // Places the items and starts the intro camera sweep, since resetCamera defaults to true.
        SceneReset();
        // Paired with the unsubscriptions in OnDestroy.
        UIResponse.Retry += ReSetScene;
        UIResponse.NextLevel += NextLevelClick;
    }

    /// <summary>
    /// Stops any pending finish coroutine so a retry cannot raise onLevelFinish for the abandoned
    /// attempt, and saves the attempt's progress before it is cleared. It keeps the camera where
    /// it is and skips the intro sweep.
    /// </summary>
    private void ReSetScene()
    {
        if (delayFinishLevel != null)
        {
            StopCoroutine(delayFinishLevel);
        }

        RefreshLevelsRecord();
        SceneReset(false);
    }

    // Update is called once per frame
    void Update()
    {
        #region 判断游戏是否失败

        // A fail is declared only once no shots remain, the level has not already finished and every
        // ball has come to rest. While any ball still moves the frame returns early, so a last shot
        // can still push cubes.
        if (GetRemainSteps() <= 0 && !levelFailed && !levelFinish)
        {
            foreach (BallCtr ball in allBalls)
            {
                if (!ball.IsSleep())
                {
                    return;
                }
            }

            Debug.Log("failed");

            levelFailed = true;
            levelFinish = true;
            // Normal time scale keeps the one-second WaitForSeconds in the finish coroutine at one
            // real second.
            Time.timeScale = 1;

            delayFinishLevel = StartCoroutine(DelayFinishForBallSimle());
        }

        #endregion


        // camSeq is non-null only while the intro sweep runs, so a touch then skips it.
        if (camSeq != null)
        {
            if (Input.touchCount > 0)
            {
                var touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    SkipStartSeq();
                }
            }
        }
    }

    void SkipStartSeq()
    {
        // Hides every intro camera before the sweep is ended.
        for (int i = 0; i < firstShowCamRoot.childCount; ++i)
        {
            firstShowCamRoot.GetChild(i).gameObject.SetActive(false);
        }

        // Kill(true) completes the sequence first, so its OnComplete still raises
        // onLevelCameraMoveFinish and clears camSeq.
        camSeq.Kill(true);
    }

    public void OnPlayerShoot()
    {
        // Update compares the remaining count with zero, so once levelStepsMax shots are used the
        // fail check starts.
        levelStepsUsed++;
    }

    /// <summary>
    /// Progress is saved when the scene is torn down, covering next level and leaving the level
    /// (a retry saves it in ReSetScene).
    /// </summary>
    private void OnDestroy()
    {
        Time.timeScale = 1;
        RefreshLevelsRecord();
        UIResponse.Retry -= ReSetScene;
        UIResponse.NextLevel -= NextLevelClick;
    }

    private void NextLevelClick()
    {
        // Marking the level finished stops Update from declaring a fail afterwards.
        levelFinish = true;
        if (Game.Singleton<GameResponse>.Instance.onLevelFinish != null)
            Game.Singleton<GameResponse>.Instance.onLevelFinish(scoreInfo);
    }


    /// <summary>
    /// 根据推过的方块数设置星级
    /// </summary>
    private void SetStars()
    {
        // Example: 15 of 20 cubes gives 0.75, which becomes 75 below, since the thresholds are
        // compared as percentages.
        starsAmount = (cubePushed * 1f) / (totalCubeCounts * 1f);

        int stars = 0;

        var starsPercent = starsAmount * 100f;
        // Thresholds are checked from highest down so the best one met wins; with 30, 60 and 90,
        // 75% earns 2 stars and anything under 30% earns none.
        if (starsPercent >= curLevelData.sceneData.threeStar)
        {
            stars = 3;
        }
        else if (starsPercent >= curLevelData.sceneData.twoStar)
        {
            stars = 2;
        }
        else if (starsPercent >= curLevelData.sceneData.oneStar)
        {
            stars = 1;
        }


        currentStars = stars;
    }

    /// <summary>
    /// 推一块方块的逻辑
    /// </summary>
    public void PushCube()
    {
        // Each cube is worth 10 points, so score stays ten times cubePushed.
        cubePushed++;
        score += 10;
        // Stars are recomputed before the snapshot so onCubePushed sees the new count.
        SetStars();
        scoreInfo = scoreInfo.Set(currentStars, starsAmount, GetRemainCubeCounts(), GetRemainSteps(), score);

        if (Game.Singleton<GameResponse>.Instance.onCubePushed != null)
            Game.Singleton<GameResponse>.Instance.onCubePushed(scoreInfo);

        // Runs after the snapshot so SetPass marks the updated values; the guard lets onLevelPass
        // fire once per attempt.
        if (!levelPassed)
            CheckIfLevelPass();

        // Clearing every cube finishes the level even with shots left; the guard keeps a second
        // finish coroutine from starting.
        if (!levelFinish && GetRemainCubeCounts() <= 0)
        {
            levelFinish = true;

            // Player input stops while the balls play their smile animation.
            PlayerCtr.instance.isInControl = false;
            Time.timeScale = 1;

            delayFinishLevel = StartCoroutine(DelayFinishForBallSimle());
        }
    }

    IEnumerator DelayFinishForBallSimle()
    {
        // Looks up every BallCtr in the scene anew; this local shadows the allBalls field.
        BallCtr[] allBalls = GameObject.FindObjectsOfType<BallCtr>();
        foreach (BallCtr ball in allBalls)
        {
            ball.an.Play("Ball_Smile");
        }

        // onLevelFinish follows one second later unless ReSetScene stops this coroutine first.
        yield return new WaitForSeconds(1f);

        if (Game.Singleton<GameResponse>.Instance.onLevelFinish != null)
            Game.Singleton<GameResponse>.Instance.onLevelFinish(scoreInfo);
    }


    /// <summary>
    /// 获得步数剩余
    /// </summary>
    /// <returns></returns>
    public int GetRemainSteps()
    {
        // Goes negative if more shots are counted than allowed; Update tests it with <= 0.
        return levelStepsMax - levelStepsUsed;
    }

    /// <summary>
    /// 获得方块剩余
    /// </summary>
    /// <returns></returns>
    public int GetRemainCubeCounts()
    {
        return totalCubeCounts - cubePushed;
    }


    /// <summary>
    /// 刷新关卡数据
    /// </summary>
    void RefreshLevelsRecord()
    {
        //保存分数以及更新关卡可以玩这么多
        int levelIndex = LevelHelper.GetLevelIndex(curLevelID);
        // Example: ID 10005 gives index 5 and difficulty value 1.
        GameDifficulty gameDifficulty = LevelHelper.GetDifficulty(curLevelID);

        // Marks the level played on every call, even when nothing was pushed.
        LevelScoreMgr.Instance.SetLevelPlayed(curLevelID);

        // Only on Easy does a pass unlock the next ID in the same difficulty, so ID n opens n + 1.
        if (levelPassed && gameDifficulty == GameDifficulty.Easy)
        {
            LevelScoreMgr.Instance.SetLevelPassed(curLevelID);
            LevelScoreMgr.Instance.SetLevelOpen(curLevelID + 1);
        }

        // Three stars unlock the same index one difficulty up: ID 10005 opens GetLevelID(5, 2),
        // which is 20005; Hard is excluded.
        if (currentStars >= 3 && gameDifficulty != GameDifficulty.Hard)
        {
            LevelScoreMgr.Instance.SetLevelOpen(LevelHelper.GetLevelID(levelIndex, gameDifficulty + 1));
        }

        int curScore = LevelScoreMgr.Instance.GetScore(levelIndex, gameDifficulty);
        // Only a score above the stored best for this index and difficulty is saved, together with
        // the current stars.
        if (curScore < score)
        {
            LevelScoreMgr.Instance.SaveScore(curLevelID, score, currentStars);
        }

        // Writes the records out on each call, so every retry and every scene teardown touches the
        // file.
        LevelScoreMgr.Instance.ScoreToFile();
    }


    /// <summary>
    /// 检查是否完成关卡
    /// </summary>
    void CheckIfLevelPass()
    {
        // Any star means a pass, but an attempt already marked failed cannot pass.
        if (currentStars > 0 && !levelFailed)
        {
            levelPassed = true;
            scoreInfo = scoreInfo.SetPass();

            if (Game.Singleton<GameResponse>.Instance.onLevelPass != null)
                Game.Singleton<GameResponse>.Instance.onLevelPass(scoreInfo);
        }
    }

    /// <summary>
    /// 清空分数
    /// </summary>
    void ClearScore()
    {
        cubePushed = 0;
        currentStars = 0;
    }

    /// <summary>
    /// 重置场景
    /// </summary>
    void SceneReset(bool resetCamera = true)
    {
        // Reread from the static so the ID matches the one StartLevel chose.
        this.curLevelID = preLoadLevelID;

        // Moves the existing items and intro cameras back to their stored state instead of
        // instantiating new ones.
        LevelHelper.SetCameraAndItems(curLevelData, itemsRoot, firstShowCamRoot, mainCam);
        ClearScore();


        levelStepsUsed = 0;
        cubePushed = 0;
        score = 0;
        // The shot allowance is reloaded from the level data on every reset.
        levelStepsMax = curLevelData.sceneData.steps;
        levelFailed = false;
        levelFinish = false;
        levelPassed = false;
        // A retry passes false and keeps the current camera.
        if (resetCamera)
            MoveFirstShowCamera();

        // Fresh snapshot with zero stars and not passed; the cubes remaining are the full count,
        // since cubePushed was just zeroed.
        scoreInfo = new ScoreInfo(curLevelID, GetRemainCubeCounts(), GetRemainSteps(), score, false);
        if (Game.Singleton<GameResponse>.Instance.onLevelReSet != null)
            Game.Singleton<GameResponse>.Instance.onLevelReSet();
        // Without the sweep, the camera-finished event is raised right away so listeners waiting
        // on it still proceed.
        if (!resetCamera && Game.Singleton<GameResponse>.Instance.onLevelCameraMoveFinish != null)
        {
            Game.Singleton<GameResponse>.Instance.onLevelCameraMoveFinish();
        }
    }

    /// <summary>
    /// Non-null only between MoveFirstShowCamera and the sequence's completion or kill.
    /// </summary>
    private Sequence camSeq;

    void MoveFirstShowCamera()
    {
        // Kill(false) drops an unfinished sweep without firing its completion.
        if (camSeq != null)
            camSeq.Kill(false);

        float seqTimePassed = 0;
        if (firstShowCamRoot.childCount > 0)
        {
            camSeq = DOTween.Sequence();
            // Only the first intro camera starts active; each move tween's completion hands over
            // to the next camera.
            firstShowCamRoot.GetChild(0).gameObject.SetActive(true);
            for (int i = 0; i < firstShowCamRoot.childCount; ++i)
            {
                Camera moveCam = firstShowCamRoot.GetChild(i).GetComponent<Camera>();
                var firstShowCamDatas = curLevelData.sceneData.fsCamDatas;
                // Each camera moves to the next intro camera's spot, and the last moves to the
                // main camera, which its completion activates.
                var nextCamTr = i >= firstShowCamRoot.childCount - 1
                    ? mainCam.transform
                    : firstShowCamRoot.GetChild(i + 1);

                // fsCamDatas is indexed by child position, so every child needs an entry;
                // InitItems creates one child per entry.
                float moveTime = firstShowCamDatas[i].moveTime;
                float stayTime = firstShowCamDatas[i].stayTime;
                Tweener pmMovePosAnim = moveCam.transform.DOMove(nextCamTr.position, moveTime).OnComplete(
                    delegate
                    {
                        moveCam.gameObject.SetActive(false);
                        nextCamTr.gameObject.SetActive(true);
                    });

                Tweener pmScaleAnim =
                    moveCam.DOOrthoSize(nextCamTr.GetComponent<Camera>().orthographicSize, moveTime);

                // Example: with the first camera's stayTime 1 and moveTime 2, its tweens start at
                // 1 s and the next camera's at 1 + 2 + 1 = 4 s.
                if (i == 0)
                    seqTimePassed = stayTime;


                // The position and size tweens share a start time, so zoom and move run together.
                camSeq.Insert(seqTimePassed, pmScaleAnim);
                camSeq.Insert(seqTimePassed, pmMovePosAnim);

                seqTimePassed += (moveTime + stayTime);
            }

            camSeq.OnComplete(delegate
            {
                if (Game.Singleton<GameResponse>.Instance.onLevelCameraMoveFinish != null)
                {
                    Game.Singleton<GameResponse>.Instance.onLevelCameraMoveFinish();
                }

                // Clearing camSeq ends the touch-to-skip check in Update.
                camSeq = null;
            });
        }
        else
        {
            // With no intro cameras the sweep is skipped and the event raised at once.
            if (Game.Singleton<GameResponse>.Instance.onLevelCameraMoveFinish != null)
            {
                Game.Singleton<GameResponse>.Instance.onLevelCameraMoveFinish();
            }
        }
    }

    /// <summary>
    /// 获得当前关卡的序号（相对于当前难度）从1开始到15
    /// </summary>
    /// <returns></returns>
    public int GetNowLevelIndex()
    {
        return LevelHelper.GetLevelIndex(curLevelID);
    }

    public GameDifficulty GetNowDiffuculty()
    {
        return LevelHelper.GetDifficulty(curLevelID);
    }

    /// <summary>
    /// Loads build index 1 with the ID stored in the static; the new scene's LevelCtr reads it in
    /// Start.
    /// </summary>
    public static void StartLevel(int id)
    {
        preLoadLevelID = id;
        SceneManager.LoadScene(1);
    }

    public static void StartLevel(int index, GameDifficulty gameDifficulty)
    {
        // Example: index 5 with difficulty value 1 gives ID 10005.
        int id = LevelHelper.GetLevelID(index, gameDifficulty);
        preLoadLevelID = id;
        SceneManager.LoadScene(1);
    }
}

/// <summary>
/// Value snapshot of a level attempt passed to the GameResponse events.
/// </summary>
public struct ScoreInfo
{
    public int levelID;
    public int starCounts;
    public float starAmount;
    public int cubeRemain;
    public int stepsRemain;
    public int score;
    public bool isPass;

    /// <summary>
    /// Stars start at zero; Set fills them in later.
    /// </summary>
    public ScoreInfo(int lvID, int cubeRemain, int stepsRemain, int score, bool pass)
    {
        this.levelID = lvID;
        this.cubeRemain = cubeRemain;
        this.stepsRemain = stepsRemain;
        this.score = score;

        this.starCounts = 0;
        this.starAmount = 0;

        this.isPass = pass;
    }

    /// <summary>
    /// Changes the instance it is called on and returns a copy, which LevelCtr assigns back to its
    /// field.
    /// </summary>
    public ScoreInfo Set(int starCounts, float starAmount, int cubeRemain, int stepsRemain, int score)
    {
        this.starCounts = starCounts;
        this.starAmount = starAmount;
        this.cubeRemain = cubeRemain;
        this.stepsRemain = stepsRemain;
        this.score = score;

        return this;
    }

    public ScoreInfo SetPass()
    {
        isPass = true;

        return this;
    }


    /// <summary>
    /// Multi-line text for logging; levelID and isPass are left out.
    /// </summary>
    public override string ToString()
    {
        return string.Format("stars: {0}\n" +
                             "  starAmount:  {1}\n" +
                             "   cubeRemain:{2}\n" +
                             " stepsRemain: {3}\n" +
                             " score:{4} ", starCounts, starAmount, cubeRemain, stepsRemain, score);
    }
}

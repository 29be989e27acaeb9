/*
 * Turns the first touch into press events for the rest of the game. Input is ignored until the
 * begin-action signal sets isInControl, and after a level reset clears it. It is also ignored
 * while LevelCtr reports no steps left and while the pointer is over UI. A Began touch raises
 * onPressDown and records startPos. An Ended or Canceled touch tells LevelCtr a shot happened,
 * then raises onPressUp. On every frame with a touch, dirVector is the current position minus
 * startPos in screen pixels, which BallCtr reads to aim. Awake sets the static instance, so the
 * last one to awake is the one used.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerCtr : MonoBehaviour
{
    public static PlayerCtr instance;
    public LineRenderer lr;


    private bool pressing;

    [HideInInspector]
    public Vector2 startPos;   //开始的位置
    [HideInInspector]
    public Vector2 endPos;  //结束 的位置

    [HideInInspector]
    public Vector2 touchingPos;

    [HideInInspector]
    public Vector2 dirVector;

    /// <summary>
    /// 是否在控制
    /// </summary>
    public bool isInControl;


    private void Awake()
    {
        instance = this;
        isInControl = false;
        Game.Singleton<GameResponse>.Instance.onLevelReSet += OnResetScene;
        UIResponse.BeginActionComplete += OnCanPlayGame;
    }

    private void OnDestroy()
    {
        Game.Singleton<GameResponse>.Instance.onLevelReSet -= OnResetScene;
        UIResponse.BeginActionComplete -= OnCanPlayGame;
    }


    void OnResetScene()
    {
        isInControl = false;
    }

    void OnCanPlayGame()
    {
        isInControl = true;
    }
    // Update is called once per frame
    void Update()
    {

        //UI 没tg完就不能 控制球
        if(!isInControl)
        {
            return;
        }

        //如果当前步数已用完，不能进行拖拽操作
        if(LevelCtr.instance != null && LevelCtr.instance.GetRemainSteps() <= 0)
        {
            return;
        }



        if (MyInputModule.instance.IsPointerOverGameObject(0))
        {
            //防止误触UI
            return;
        }
        if (Input.touchCount > 0)
        {

            //点击屏幕时
            Touch touch = Input.GetTouch(0);
            touchingPos = touch.position;

            // Moved and Stationary phases only refresh touchingPos and dirVector.
            if (touch.phase == TouchPhase.Began)
            {
                PressDown(touch.position);
            }
            else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
            {
                PressUp(touch.position);
            }


            // On a Began frame startPos was just set to this position, so dirVector is zero. For
            // example, a start of (100,200) and a current point of (40,260) give (-60,60).
            dirVector = touchingPos - startPos;
        }

        if (pressing)
        {




        }
    }





    

    void PressDown(Vector3 pos)
    {

        if(Game.Singleton<GameResponse>.Instance.onPressDown!= null)
        {
            Game.Singleton<GameResponse>.Instance.onPressDown.Invoke(pos);
        }
        startPos = pos;


        Vector3 newPos = LevelCtr.instance.mainCam.ScreenToWorldPoint(startPos);
        pressing = true;

    }

    void PressUp(Vector3 pos)
    {
        if (LevelCtr.instance != null)
        {
            // LevelCtr is told about the shot before onPressUp listeners run.
            LevelCtr.instance.OnPlayerShoot();
        }

        if (Game.Singleton<GameResponse>.Instance.onPressUp != null)
        {
            Game.Singleton<GameResponse>.Instance.onPressUp.Invoke(pos);
        }

        endPos = pos;


        pressing = false;
    }



}

/*
 * Provides a persistent singleton that survives scene loads, hides itself from the hierarchy and
 * hooks the scene-change events. It sets app-wide options: no running in the background, a 60 fps
 * target and logging turned off. Pause signals reach _OnApplicationPause from the iOS SDK's view
 * appear and disappear callbacks on iPhone, and from OnApplicationPause everywhere else.
 * _OnApplicationPause raises onApplicationPauseCallback and then calls PauseGame or ResumeGame.
 * The m_IsPause flag makes onPauseGame and onResumeGame fire once per real change, however often
 * they are called.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Game;

public class GameSystem : UnitySingleton<GameSystem>
{


    private bool m_IsPause = false;

    /// <summary>
    /// acitvity 激活与非激活回调
    /// </summary>
    public event Action<bool> onApplicationPauseCallback;

    protected override void OnInit()
    {
        DontDestroyOnLoad(gameObject);
        gameObject.hideFlags = HideFlags.HideInHierarchy;
        //注册场景加载完毕的事件
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.activeSceneChanged += OnActiveSceneChanged;

        // unity iOS run in background paused
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            //这里的情况需要针对单视图的情况进行，在iPhone上，如果整合成UnityFramework，比如可能涉及多个视图，使用这段时会出现生命周期不一致的情况
            SDK.SDK_IOS sdk_ios = SDKManager.Instance as SDK.SDK_IOS;
            // The cast gives null when the SDK manager is not the iOS implementation, and then no
            // view callbacks are attached.
            if (sdk_ios != null)
            {
                sdk_ios.OnUnityViewDidAppearCallback += () => _OnApplicationPause(false);
                sdk_ios.OnUnityViewDidDisappearCallback += () => _OnApplicationPause(true);
            }
        }

        // 初始化系统配置
        InitSystem();

    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        //取消事件的注册
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.activeSceneChanged -= OnActiveSceneChanged;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // On iPhone this is skipped because the view callbacks already report pause state, so it
        // is not reported twice.
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            _OnApplicationPause(pauseStatus);
        }
    }
    void OnApplicationFocus(bool hasFocus) { }

    private void _OnApplicationPause(bool pauseStatus)
    {
        if (onApplicationPauseCallback != null)
        {
            onApplicationPauseCallback(pauseStatus);
        }

        if (pauseStatus)
        {
            PauseGame();
        }
        else
        {
            ResumeGame();
        }
    }

    void InitSystem()
    {
        // 游戏退到后台自动挂起
        Application.runInBackground = false;
        // 设置帧数
        SetFrameRate(60);
        //关闭debug模式
        Debug.unityLogger.logEnabled = false;
    }


    /// <summary>
    /// 场景加载完毕的时候调用
    /// </summary>
    /// <param name="scene"></param>
    /// <param name="mode"></param>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
    }

    /// <summary>
    /// 场景切换完毕的时候触发
    /// </summary>
    /// <param name="previousScene"></param>
    /// <param name="activeScene"></param>
    void OnActiveSceneChanged(Scene previousScene, Scene activeScene)
    {
    }


    /// <summary>
    /// 设置帧数
    /// </summary>
    /// <param name="frameRate"></param>
    public void SetFrameRate(int frameRate)
    {
        Application.targetFrameRate = frameRate;
    }

    /// <summary>
    /// 设置时间缩放
    /// </summary>
    /// <param name="timeScale"></param>
    public void SetTimeScale(float timeScale)
    {
        // Negative scales are raised to 0. For example, -0.5 becomes 0, which is a full freeze.
        Time.timeScale = Mathf.Max(0, timeScale);
    }

    /// <summary>
    /// 暂停游戏
    /// </summary>
    public void PauseGame()
    {
        // A second PauseGame while already paused does nothing, so onPauseGame does not fire
        // twice.
        if (!m_IsPause)
        {
            SetTimeScale(0);
            m_IsPause = true;
            //执行暂停回调
            if (onPauseGame != null)
            {
                onPauseGame();
            }
        }
    }

    /// <summary>
    /// 继续游戏
    /// </summary>
    public void ResumeGame()
    {
        if (m_IsPause)
        {
            SetTimeScale(1);
            m_IsPause = false;
            //执行继续游戏的回调
            if (onResumeGame != null)
            {
                onResumeGame();
            }

        }
    }

    /// <summary>
    /// 暂停游戏的回调
    /// </summary>
    public event Action onPauseGame;

    /// <summary>
    /// 继续游戏事件回调
    /// </summary>
    public event Action onResumeGame;

}

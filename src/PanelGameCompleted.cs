/*
 * Shows the end-of-level result window. Before showing, it reads the ScoreInfo passed in and
 * unlocks the next-level button and ribbon on a pass. It then maps the result and the
 * LevelSystem's stored entry type to a completion type and reports it to StatisticsHelper. After
 * showing, one star pops in per star earned, a CanvasGroup fade handles entry and exit, and hiding
 * resets the window.
 */
using DG.Tweening;
using Game;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

[UIResPath("UIPrefabs/Windows/GameCompleted/Panel_GameCompleted")]
public class PanelGameCompleted : BaseWindow, IWindowAnimation
{
    private CanvasGroup m_rootCanvasGroup;
    private Transform ribbon;
    private Button NextLevelBtn; //用于判断是否是通过界面
    private Image[] m_stars = new Image[3];
    private ScoreInfo m_scoreInfo;

    protected override void OnInitProperty(ref UIWindowProperty property)
    {
        property.windowType = UIWindowType.Top;
        property.bgMaskMode = UIWindowBgMaskMode.Black;
        property.bgMaskAlpha = 0.3f;
    }

    protected override void OnInit()
    {
        // Replaces the three-slot array with the Image components under Stars, inactive ones
        // included, in hierarchy order; SetStars uses elements 0 to 2 as stars 1 to 3.
        m_stars = transform.Find("Stars").GetComponentsInChildren<Image>(true);
        ribbon = transform.Find("ribbon");
        m_rootCanvasGroup = transform.GetComponent<CanvasGroup>();
        // Starts transparent so EnterAnimation fades in from 0.
        m_rootCanvasGroup.alpha = 0f;
        NextLevelBtn = transform.Find("Bottom/NextLevel").GetComponent<Button>();
        NextLevelBtn.interactable = false;
        SetDefaultStars();
    }
    protected override void OnClickCollider(GameObject go)
    {
        // Buttons are told apart by GameObject name; each branch hides this window before calling
        // the gameplay window.
        if (go.name == "NextLevel")
        {
            Hide();
                UIManager.Instance.GetWindow<PanelGamePlay>(false,false).NextLevel();
        }
        else if (go.name == "GoHome")
        {
            Hide();
                UIManager.Instance.GetWindow<PanelGamePlay>(false,false).BackToHome();
        }
        else if (go.name == "Retry")
        {
            Hide();
                UIManager.Instance.GetWindow<PanelGamePlay>(false,false).Retry();
        }
    }

    protected override void OnBeforeShow(UIWindowContextData showData)
    {
        // showData.data must carry a ScoreInfo, since the cast and every later read of m_scoreInfo
        // depend on it.
        m_scoreInfo = (ScoreInfo)showData.data;
        if (m_scoreInfo.isPass)
        {
                SoundManager.Instance.PlaySound2D("结算界面", 1f);
            ribbon.gameObject.SetActive(true);
            NextLevelBtn.interactable = true;
        }
        else
        {
            NextLevelBtn.interactable = false;
        }
        LevelSystem sys = AppSystem.GetSystem<LevelSystem>();
        int _curLevelIndex = sys.GetCurrentLevelIndex();
        GameDifficulty _curMode = sys.GetCurrentMode();
        StatisticsHelper.EnterType _enterType = sys.GetEnterType();
        StatisticsHelper.CompleteType _completeType =  StatisticsHelper.CompleteType.fail; 
        // A pass entered from list gives success and one from success_re gives success_re; a
        // failure entered from fail_re gives fail_re; every other combination keeps fail.
        if (m_scoreInfo.isPass)
        {
            if(_enterType == StatisticsHelper.EnterType.list)
            {
                _completeType = StatisticsHelper.CompleteType.success;
            }
            else if(_enterType == StatisticsHelper.EnterType.success_re)
            {
                _completeType = StatisticsHelper.CompleteType.success_re;
            }
            
        }
        else
        {
            if (_enterType == StatisticsHelper.EnterType.fail_re)
            {
                _completeType = StatisticsHelper.CompleteType.fail_re;
            }
            else
            {
                _completeType = StatisticsHelper.CompleteType.fail;
            }
        }
        // The time is seconds since SetEnterType was called.
        StatisticsHelper.CompleteLevel(_curLevelIndex, _curMode, m_scoreInfo.starCounts, _completeType, !LevelScoreMgr.Instance.HasPlayed(_curLevelIndex, _curMode), LevelCtr.instance.levelStepsUsed, Time.realtimeSinceStartup - sys.GetEnterTime());
    }

    protected override void OnAfterShow(UIWindowContextData showData)
    {
        // Star i + 1 appears after i * 0.3 seconds, so three stars start at 0, 0.3 and 0.6
        // seconds; zero stars shows none.
        for (int i = 0; i < m_scoreInfo.starCounts; i++)
        {
            SetStars(i + 1, i * 0.3f);
        }
    }

    protected override void OnAfterHide(UIWindowContextData hideData)
    {
        Reset();
    }

    public void EnterAnimation(UIWindowContextData showData, System.Action onComplete)
    {
        // Tweens the CanvasGroup alpha to 1 over 0.5 seconds and calls onComplete when done;
        // ExitAnimation does the same towards 0.
        DOTween.To(() => m_rootCanvasGroup.alpha, (_alpha) => m_rootCanvasGroup.alpha = _alpha, 1, 0.5f).OnComplete(() => onComplete());
    }

    public void ExitAnimation(UIWindowContextData hideData, System.Action onComplete)
    {
        DOTween.To(() => m_rootCanvasGroup.alpha, (_alpha) => m_rootCanvasGroup.alpha = _alpha, 0, 0.5f).OnComplete(() => onComplete());
    }

    private void SetStars(int _stars, float delay = 0f)
    {
        // The clamp keeps the array index within 0 to 2, so a count above 3 replays star 3.
        _stars = Mathf.Clamp(_stars, 1, 3);
        m_stars[_stars - 1].gameObject.SetActive(true);
        m_stars[_stars - 1].transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetDelay(delay);
    }

    private void SetDefaultStars()
    {
        foreach (var star in m_stars)
        {
            star.gameObject.SetActive(false);
            star.transform.localScale = Vector3.zero;
        }
    }

    private void Reset()
    {
        // Restores the state OnInit set up, so the next show starts hidden; the next-level button
        // is set again in OnBeforeShow.
        SetDefaultStars();
        ribbon.gameObject.SetActive(false);
        m_rootCanvasGroup.alpha = 0f;
    }

    private void RegisterEvent()
    {
    }

    private void ReleaseEvent()
    {
    }
}

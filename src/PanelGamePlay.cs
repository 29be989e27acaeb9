/*
 * The in-level HUD window finds its child UI pieces once in OnInit and subscribes to GameResponse
 * gameplay events. It turns those events into the score progress bar, star pop-ins, a counting
 * score, the remaining-step text and the Next button. When the level camera stops moving, it
 * replays the start seal animations, fades them out, then fades in the top bar and may show the
 * drag guide. Home, retry and next-level actions each end in Reset, which puts the HUD back to
 * zero stars, an empty bar, score "0" and hidden panels. Event handlers are added in OnInit and
 * removed in OnDestroyWindow, so they live exactly as long as the window object.
 */
using System;
using Game;
using Game.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.UI;

[UIResPath("UIPrefabs/Windows/GamePlay/Panel_GamePlay")]
public class PanelGamePlay : BaseWindow, IWindowAnimation
{
	/// <summary>
	/// The three-slot array is replaced in OnInit by the Images found under Up/Stars; SetStars
	/// indexes it with a 1-based star count.
	/// </summary>
	private Image[] m_Stars = new Image[3];
	/// <summary>
	/// Running score count-up tween, kept so a newer score can kill it before starting another.
	/// </summary>
	private Tweener m_ScoreTweener;
	private Image m_ProgressHandle;
	private Text m_Score;
	private Transform m_Next;
	private Text m_step;
	private Transform guide;
	private Animator DragToAim;
	private DOTweenAnimation m_sealLeft;
	private DOTweenAnimation m_sealRight;
	private DOTweenAnimation m_sealStart;
	private CanvasGroup m_UpcanvasGroup;
	private CanvasGroup m_StartCanvasGroup;
	/// <summary>
	/// How many star images are already revealed in this run; onCubePushed only animates stars
	/// above this count.
	/// </summary>
	private int m_curStars;
	/// <summary>
	/// Result of the last finished level, read by Retry to tag the statistics entry as a retry
	/// after success or after failure.
	/// </summary>
	private bool success;
	private LevelSystem m_levelSystem;

	public PanelGamePlay()
	{
	}

	protected override void OnInitProperty(ref UIWindowProperty property)
	{
		property.windowType = UIWindowType.Normal;
		property.bgMaskMode = UIWindowBgMaskMode.None;
	}

	protected override void OnInit()
	{
		m_levelSystem = AppSystem.GetSystem<LevelSystem>();
		m_UpcanvasGroup = transform.Find("Up").GetComponent<CanvasGroup>();
		// The top bar starts invisible and is faded in by BeginActionComplete once the start
		// animation ends.
		m_UpcanvasGroup.alpha = 0f;
		m_StartCanvasGroup = transform.Find("ActionStart").GetComponent<CanvasGroup>();
		m_ProgressHandle = transform.Find("Up/ScoreProgress").GetChild(0).GetComponent<Image>();
		m_Score = transform.Find("Up/Score").GetComponent<Text>();
		// Passing true includes inactive children, which matters because SetDefaultStars
		// deactivates every star.
		m_Stars = transform.Find("Up/Stars").GetComponentsInChildren<Image>(true);
		m_Next = transform.Find("Up/Next");
		m_sealLeft = transform.Find("ActionStart/left").GetComponent<DOTweenAnimation>();
		m_sealRight = transform.Find("ActionStart/right").GetComponent<DOTweenAnimation>();
		m_sealStart = transform.Find("ActionStart/Start").GetComponent<DOTweenAnimation>();
		m_step = transform.Find("Up/Step/Content").GetComponent<Text>();
		guide = transform.Find("Guide");
		
		DragToAim = guide.Find("drag to aim").GetComponent<Animator>();
		// SetDefaultStars walks m_Stars, so it has to run after the lookup above has filled the
		// array.
		SetDefaultStars();
		RegisterEvent();
	}

	protected override void OnAfterHide(UIWindowContextData hideData)
	{
		Reset();
		AppSystem.GetSystem<LevelSystem>().ShowStage(-1);
		ShowGuide(false);
	}

	protected override void OnBeforeShow(UIWindowContextData showData)
	{
		base.OnBeforeShow(showData);
	}

	protected override void OnAfterShow(UIWindowContextData showData)
	{
	}

	protected override void OnDestroyWindow()
	{
		ReleaseEvent();
	}

	protected override void OnClickCollider(GameObject go)
	{
		// While the remaining step count is zero or below, every button click is ignored.
		if (LevelCtr.instance.GetRemainSteps() <= 0)
		{
			return;
		}
		if (go.name == "BackToHome")
		{
			BackToHome();
		}
		else if (go.name == "Retry")
		{
			Retry();
		}
		else if (go.name == "Next" && m_Next.gameObject.activeInHierarchy && UIResponse.NextLevel != null)
		{
			UIResponse.NextLevel();
		}
	}

	/// <summary>
	/// There is no entry or exit animation; the callback is called at once so the window manager
	/// can continue.
	/// </summary>
	public void EnterAnimation(UIWindowContextData showData, Action onComplete)
	{
		onComplete();
	}

	public void ExitAnimation(UIWindowContextData hideData, Action onComplete)
	{
		onComplete();
	}

	/// <summary>
	/// Runs after the start seal has faded out: it fades the top bar to full over 0.5 s, notifies
	/// listeners, and shows the drag guide only for level index 1 in Easy mode.
	/// </summary>
	private void BeginActionComplete()
	{
		if (m_UpcanvasGroup != null)
		{
			DOTween.To(() => m_UpcanvasGroup.alpha, alpha => m_UpcanvasGroup.alpha = alpha, 1f, 0.5f);
		}
		if (UIResponse.BeginActionComplete != null)
		{
			UIResponse.BeginActionComplete();
		}
		if (m_levelSystem.GetCurrentLevelIndex() == 1 && m_levelSystem.GetCurrentMode() == GameDifficulty.Easy)
		{
			ShowGuide(true);
		}
	}

	/// <summary>
	/// Old listeners on the Start seal's onComplete are cleared before a new one is added, so
	/// repeated level starts do not stack callbacks. When the seal finishes, the start group fades
	/// to 0 over 0.2 s, and only then does _action run.
	/// </summary>
	private void ActionStart(Action _action)
	{
		m_step.text = LevelCtr.instance.GetRemainSteps().ToString();
		if (m_StartCanvasGroup != null)
		{
			m_StartCanvasGroup.alpha = 1f;
		}
		m_sealLeft.DORestart();
		m_sealRight.DORestart();
		m_sealStart.DORestart();
		m_sealStart.onComplete.RemoveAllListeners();
		m_sealStart.onComplete.AddListener(delegate()
		{
			DOTween.To(() => m_StartCanvasGroup.alpha, delegate(float alpha)
			{
				m_StartCanvasGroup.alpha = alpha;
			}, 0f, 0.2f).OnComplete(delegate()
			{
				if (_action != null)
				{
					_action();
				}
			});
		});
	}

	/// <summary>
	/// Reset runs after the scene load call, so the HUD is cleared even though the window is
	/// already hidden.
	/// </summary>
	public void BackToHome()
	{
		Hide();
		SceneManager.LoadScene(GameSceneDefine.Game);
		Reset();
	}

	public void Retry()
	{
		if (UIResponse.Retry != null)
		{
			UIResponse.Retry();
		}
		Reset();
		int currentLevelIndex = m_levelSystem.GetCurrentLevelIndex();
		GameDifficulty currentMode = m_levelSystem.GetCurrentMode();
		// The last argument is true when the level has not been played before in this mode.
		StatisticsHelper.EnterLevel(currentLevelIndex, 
			currentMode, 
			LevelScoreMgr.Instance.GetStarCounts(currentLevelIndex,currentMode), 
			success ? StatisticsHelper.EnterType.success_re : StatisticsHelper.EnterType.fail_re, 
			!LevelScoreMgr.Instance.HasPlayed(currentLevelIndex, currentMode));
	}

	/// <summary>
	/// A level system that advances gets a reset HUD and a success_next statistics entry; when
	/// NextLevel returns false, the player is sent home instead.
	/// </summary>
	public void NextLevel()
	{
		if (m_levelSystem.NextLevel())
		{
			Reset();
			int currentLevelIndex = m_levelSystem.GetCurrentLevelIndex();
			GameDifficulty currentMode = m_levelSystem.GetCurrentMode();
			StatisticsHelper.EnterLevel(currentLevelIndex, 
				currentMode, 
				LevelScoreMgr.Instance.GetStarCounts(currentLevelIndex, currentMode), 
				StatisticsHelper.EnterType.success_next, 
				!LevelScoreMgr.Instance.HasPlayed(currentLevelIndex, currentMode));
			return;
		}
		BackToHome();
	}

	/// <summary>
	/// _stars is 1-based, so 2 reveals m_Stars[1]. The star grows from its current scale to 1 over
	/// 0.2 s after the delay, and the sound plays when the tween actually starts, so staggered
	/// stars each sound at their own moment.
	/// </summary>
	private void SetStars(int _stars, float delay = 0f)
	{
		Transform star = m_Stars[_stars - 1].transform;
		star.gameObject.SetActive(true);
		star.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetDelay(delay).OnStart(delegate()
		{
			UnitySingleton<SoundManager>.Instance.PlaySound2D("星", 1f);
		});
	}

	private void SetDefaultStars()
	{
		for (int i = 0; i < m_Stars.Length; i++)
		{
			Image image = m_Stars[i];
			image.gameObject.SetActive(false);
			// A zero scale lets SetStars grow the star from nothing.
			image.transform.localScale = Vector3.zero;
		}
		m_curStars = 0;
	}

	private void Reset()
	{
		SetDefaultStars();
		m_ProgressHandle.fillAmount = 0f;
		m_Score.text = "0";
		m_Next.gameObject.SetActive(false);
		m_UpcanvasGroup.alpha = 0f;
		m_StartCanvasGroup.alpha = 0f;
	}

	/// <summary>
	/// These subscriptions must match ReleaseEvent one for one, or handlers stay attached to the
	/// GameResponse singleton.
	/// </summary>
	private void RegisterEvent()
	{
		Singleton<GameResponse>.Instance.onCubePushed += onCubePushed;
		Singleton<GameResponse>.Instance.onLevelFinish += onLevelFinish;
		Singleton<GameResponse>.Instance.onLevelPass += onLevelPass;
		Singleton<GameResponse>.Instance.onLevelCameraMoveFinish += onLevelCameraMoveFinish;
		Singleton<GameResponse>.Instance.onPressUp += onPressUp;
		Singleton<GameResponse>.Instance.onPressDown += onPressDown;
	}

	private void ReleaseEvent()
	{
		Singleton<GameResponse>.Instance.onCubePushed -= onCubePushed;
		Singleton<GameResponse>.Instance.onLevelFinish -= onLevelFinish;
		Singleton<GameResponse>.Instance.onLevelPass -= onLevelPass;
		Singleton<GameResponse>.Instance.onLevelCameraMoveFinish -= onLevelCameraMoveFinish;
		Singleton<GameResponse>.Instance.onPressUp -= onPressUp;
		Singleton<GameResponse>.Instance.onPressDown -= onPressDown;
	}

	/// <summary>
	/// A fill amount outside 0..1 is ignored, and stars are only touched for counts 1 to 3; the
	/// score always animates. Example: with m_curStars at 1 and starCounts at 3, the loop calls
	/// SetStars(2, 0.2) and SetStars(3, 0.4).
	/// </summary>
	private void onCubePushed(ScoreInfo info)
	{
		if (info.starAmount >= 0f && info.starAmount <= 1f)
		{
			m_ProgressHandle.fillAmount = info.starAmount;
		}
		if (info.starCounts >= 1f && info.starCounts <= 3)
		{
			for (int i = m_curStars; i < info.starCounts; i++)
			{
				SetStars(i + 1, i * 0.2f);
			}
			m_curStars = info.starCounts;
		}
		ScoreAction(info.score);
	}

	/// <summary>
	/// The start value is parsed from the text currently shown, and the old tween is killed without
	/// completing, so counting resumes from the visible number. Example: text "120" and a new score
	/// of 300 counts from 120 to 300 over 1 s.
	/// </summary>
	private void ScoreAction(int _score)
	{
		int num = Convert.ToInt32(m_Score.text);
		if (m_ScoreTweener != null)
		{
			m_ScoreTweener.Kill(false);
		}
		m_ScoreTweener = DOTween.To(() => num, (int v) => m_Score.text = v.ToString(), _score, 1f).OnComplete(delegate()
		{
			m_ScoreTweener = null;
		});
	}

	/// <summary>
	/// Stores the pass result for Retry, opens the completed window with the same ScoreInfo, and
	/// hides the guide before recording statistics.
	/// </summary>
	private void onLevelFinish(ScoreInfo info)
	{
		success = info.isPass;
		UnitySingleton<UIManager>.Instance.ShowWindow<PanelGameCompleted>(
			new UIWindowContextData()
			{
				data = info
			});
		ShowGuide(false);
		
		// 记录闯关统计数据
        StatisticsHelper.RecordLastPlayedLevel(info.levelID);
        StatisticsHelper.RecordTotalPassedLevel(LevelScoreMgr.Instance.GetTotalPassedLevels());
        StatisticsHelper.RecordTotalStars(LevelScoreMgr.Instance.GetTotalStars());
	}

	/// <summary>
	/// The Next button appears the first time a pass reports at least one star and stays visible
	/// until Reset.
	/// </summary>
	private void onLevelPass(ScoreInfo info)
	{
		if (!m_Next.gameObject.activeInHierarchy && info.starCounts >= 1f)
		{
			m_Next.gameObject.SetActive(true);
		}
	}

	private void onLevelCameraMoveFinish()
	{
		ActionStart(BeginActionComplete);
	}

	/// <summary>
	/// Releasing the press refreshes the step count and re-enables the aim hint animator, which
	/// onPressDown turns off while a drag is in progress.
	/// </summary>
	private void onPressUp(Vector2 vec)
	{
		m_step.text = LevelCtr.instance.GetRemainSteps().ToString();
		DragToAim.enabled = true;
	}

	private void onPressDown(Vector2 vec)
	{
		DragToAim.enabled = false;
	}

	private void ShowGuide(bool active)
	{
		guide.gameObject.SetActive(active);
	}
}

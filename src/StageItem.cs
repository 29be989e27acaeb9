/*
 * One stage button showing level text, up to three star images, a preview texture and a lock
 * overlay, highlighted while the pointer is down. A click enters the stage through LevelSystem at
 * the stored index and difficulty, then reports it to StatisticsHelper. The click does nothing
 * while the item is locked or CanClick is false. The owning window sets the index, difficulty,
 * stars and lock before the item is shown.
 */
using Game;
using Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StageItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

	/// <summary>
	/// 关卡ID
	/// </summary>
	private int LevelID;

	private int levelIndex;

	private bool m_lock;
	public Button button;
	public Text levelText;

	public Image Selected;
	public Transform StarParent;

	private Image[] m_stars;

	public Image easyBG;
	public Image normalBG;
	public Image hardBG;

	public UIGray gray;
	public Image lockImage;

	private GameDifficulty difficulty;

	public RawImage preview;

	/// <summary>
	/// False by default, so clicks are ignored until the owning window enables them.
	/// </summary>
	private bool canClick;
	public void Awake () {
		// Inactive children are included so hidden stars are found. The first three Images are
		// used as stars, and StarParent's own Image, if it has one, comes first.
		m_stars = StarParent.GetComponentsInChildren<Image> (true);
		SetDefaultStars ();
	}

	/// <summary>
	/// 设置关卡ID
	/// </summary>
	/// <param name="level"></param>
	public void SetLevel (int level) {
		LevelID = level;
		levelText.text = "Level" + level;
	}

	public void SetLevelIndex (int _levelIndex) {
		levelIndex = _levelIndex;
	}

	public void SetSelected (bool selected) {
		Selected.gameObject.SetActive (selected);
	}

	/// <summary>
	/// 设置开启的星星
	/// </summary>
	/// <param name="_stars"></param>

	public void SetStars (int _stars) {
		// Clamped so 7 shows three stars and -1 shows none. All stars are hidden first, so a lower
		// count clears the extra ones.
		_stars = Mathf.Clamp (_stars, 0, 3);
		SetDefaultStars ();
		for (int i = 0; i < _stars; i++) {
			m_stars[i].gameObject.SetActive (true);
		}
	}

	public void SetDefaultStars () {
		for (int i = 0; i < 3; i++) {
			m_stars[i].gameObject.SetActive (false);
		}
	}

	public void OnClickStageItem () {
		if (m_lock || !CanClick)
			return;
		var levelSystem = AppSystem.GetSystem<LevelSystem> ();
		levelSystem.SetEnterType (StatisticsHelper.EnterType.list, UnityEngine.Time.realtimeSinceStartup);
		// ShowStage takes no difficulty, so the difficulty must already be set on the level
		// system.
		levelSystem.SetDifficulty (difficulty);
		levelSystem.ShowStage (levelIndex, false);
		// HasPlayed is negated, so the last argument is true on a first play.
		StatisticsHelper.EnterLevel (levelIndex, difficulty, LevelScoreMgr.Instance.GetStarCounts (levelIndex, difficulty), StatisticsHelper.EnterType.list, !LevelScoreMgr.Instance.HasPlayed (levelIndex, difficulty));
	}
	public void ChangeMode (GameDifficulty _difficulty) {
		difficulty = _difficulty;
	}
	public void SetPreview (Texture2D image) {
		preview.texture = image;
	}

	public void OnPointerDown (PointerEventData eventData) {
		SetSelected (true);
	}

	public void OnPointerUp (PointerEventData eventData) {
		SetSelected (false);
	}

	public GameDifficulty GetDifficulty () {
		return difficulty;
	}

	public void SetLock (bool isLock) {
		m_lock = isLock;
		gray.useGray = isLock;
		lockImage.gameObject.SetActive (isLock);
	}

	public bool CanClick {
		get {
			return canClick;
		}

		set {
			canClick = value;
		}
	}
}

/*
 * Paged stage list for the current difficulty, showing at most six StageItem objects per page.
 * OnInit creates the six items once, then reuses them on every page. Shows and mode changes
 * rebuild the page counts from LevelSystem before refreshing items and arrow buttons. InitPageData
 * must run before RefreshStageItem and RefreshLeftRightButton, since both read its page fields.
 * The click handler uses object names for paging and for cycling the difficulty. Preview textures
 * for every difficulty are loaded once into a dictionary keyed by level ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.UI;
using Game;
using System.Linq;
using DG.Tweening;

[UIResPath("UIPrefabs/Windows/StageSelect/Panel_StageSelect")]
public class PanelStageSelect : BaseWindow, IWindowAnimation
{

	Transform StageSelect;
	Transform StageItemPrefab;

	CanvasGroup m_rootCanvsGroup;

	Button LeftButton;
	Button RightButton;

	Button easyModeBtn;
	Button normalModeBtn;
	Button hardModeBtn;

	/// <summary>
	/// 总的关卡数
	/// </summary>
	int TotalLevelCounts;

	/// <summary>
	/// 每页最大显示数
	/// </summary>
	const int maxNumberInPage = 6;

	/// <summary>
	/// 最后一页的关卡数
	/// </summary>
	int leftNumberInPage;
	/// <summary>
	/// 当前页的关卡数
	/// </summary>
	int currentNumberInPage;
	/// <summary>
	/// 当前页
	/// </summary>

	int currentPage = 1;
	/// <summary>
	/// 总共多少页
	/// </summary>
	int TotalPages = 1;
	/// <summary>
	/// 关卡数能不能被每页最大显示数整除
	/// </summary>
	bool isPerfectNumberInPage = false;

	private LevelSystem m_levelSystem;

	private List<StageItem> m_stageItems = new List<StageItem> ();

	/// <summary>
	/// Filled only in InitStageItemPreview. Level IDs with no screenshot texture have no entry.
	/// </summary>
	private Dictionary<int, Texture2D> m_stageItemPreview = new Dictionary<int, Texture2D> ();

	protected override void OnInitProperty (ref UIWindowProperty property) {
		property.windowType = UIWindowType.Normal;
		property.bgMaskMode = UIWindowBgMaskMode.Normal;
	}
	protected override void OnInit () {
		m_levelSystem = AppSystem.GetSystem<LevelSystem> ();

		StageSelect = transform.Find ("StageSelect");
		GameObject btnPrefab = Resources.Load ("UIPrefabs/Windows/StageSelect/Stage") as GameObject;
		StageItemPrefab = btnPrefab.transform;

		// The page size is fixed at six items. Items start hidden, and RefreshStageItem shows just
		// those the current page needs.
		for (int i = 0; i < maxNumberInPage; ++i) {
			var go = GameObject.Instantiate (StageItemPrefab);
			go.gameObject.SetActive (false);
			var stageItem = go.GetComponent<StageItem> ();
			stageItem.transform.SetParent (StageSelect.transform);
			m_stageItems.Add (stageItem);
		}
		InitPageData ();

		LeftButton = transform.Find ("leftButton").GetComponent<Button> ();
		RightButton = transform.Find ("rightButton").GetComponent<Button> ();
		m_rootCanvsGroup = GetComponent<CanvasGroup> ();
		// Starts transparent so EnterAnimation fades it in.
		m_rootCanvsGroup.alpha = 0;

		easyModeBtn = transform.Find ("GameDifficulty/easyModeBtn").GetComponent<Button> ();
		normalModeBtn = transform.Find ("GameDifficulty/normalModeBtn").GetComponent<Button> ();
		hardModeBtn = transform.Find ("GameDifficulty/hardModeBtn").GetComponent<Button> ();
		// Shows only the button for the current difficulty, silently, since music is left false.
		SetModeBtnActive (m_levelSystem.GetCurrentMode ());

		InitStageItemPreview ();
	}

	protected override void OnAfterHide (UIWindowContextData hideData) {
		Game.UnitySingleton<SaveBGCamera>.Instance.SetGameBG ();
	}
	protected override void OnBeforeShow (UIWindowContextData showData) {
		//refresh the information
		LocateCurrentPage (m_levelSystem.GetCurrentLevelIndex ());
		// Runs after LocateCurrentPage, so a located page past TotalPages falls back to page 1.
		InitPageData ();
		RefreshStageItem ();
		RefreshLeftRightButton ();
	}
	protected override void OnClickCollider (GameObject go) {
		base.OnClickCollider (go);
		// Clicks are told apart by GameObject name, so renaming these objects in the prefab breaks
		// paging and mode switching.
		if (go.name == "leftButton") {
			SwitchPage (true);
			RefreshStageItem ();
			RefreshLeftRightButton ();
			Debug.Log ("leftButton");
		} else if (go.name == "rightButton") {
			SwitchPage (false);
			RefreshStageItem ();
			RefreshLeftRightButton ();
			Debug.Log ("rightButton");
		} else if (go.name == "easyModeBtn" || go.name == "normalModeBtn" || go.name == "hardModeBtn") {
			// Any of the three mode buttons advances the mode. Only one is visible at a time, so
			// clicking it moves on to the next difficulty.
			NextMode ();
		}
	}
	public void EnterAnimation (UIWindowContextData showData, Action onComplete) {
		DOTween.To (
			() => {
				return m_rootCanvsGroup.alpha;
			},
			(_alpha) => {
				m_rootCanvsGroup.alpha = _alpha;
			},
			1,
			.5f)
			.OnComplete (() => {
				onComplete ();
			});
	}
	public void ExitAnimation (UIWindowContextData hideData, Action onComplete) {
		DOTween.To (
			() => {
				return m_rootCanvsGroup.alpha;
			},
			(_alpha) => {
				m_rootCanvsGroup.alpha = _alpha;
			},
			0,
			.5f)
			.OnComplete (() => {
				onComplete ();
			});
	}
	protected override void OnHide (UIWindowContextData hideData) {
		Reset ();
	}
	private void Reset () {
		m_rootCanvsGroup.alpha = 0;
	}
	private void NextMode () {
		var mode = m_levelSystem.NextMode ();
		// Passing true plays the switch sound, unlike the silent call in OnInit.
		SetModeBtnActive (mode, true);

		// The new difficulty can have a different level count. Page data is recomputed first,
		// which may reset currentPage to 1.
		InitPageData ();
		RefreshStageItem ();
		RefreshLeftRightButton ();

		Game.UnitySingleton<SaveBGCamera>.Instance.ChangeModeBG ();
	}
	private void RefreshStageItem () {
		// With no levels, every item is hidden and nothing is looked up.
		if (TotalLevelCounts == 0) {
			for (int i = 0; i < maxNumberInPage; ++i) {
				m_stageItems[i].gameObject.SetActive (false);
			}
			return;
		}
		// Only a last page that is not full shows the remainder. 14 levels give 3 pages, and page
		// 3 shows 14 % 6 = 2 items.
		if (currentPage == TotalPages && !isPerfectNumberInPage) {
			currentNumberInPage = leftNumberInPage;
		} else {
			currentNumberInPage = maxNumberInPage;
		}
		// Page 2 gives offset 7, so the loop below uses indices 7 + i - 1, that is 6 to 11.
		int offset = (currentPage - 1) * maxNumberInPage + 1;
		for (int i = 0; i < maxNumberInPage; ++i) {
			// Hiding all six first clears items left over from a fuller page.
			m_stageItems[i].gameObject.SetActive (false);
		}
		for (int i = 0; i < currentNumberInPage; i++) {
			var index = offset + i - 1;
			var levelID = m_levelSystem.GetLevelIDByIndex (index);
			m_stageItems[i].SetLevelIndex (index);
			m_stageItems[i].SetLevel (levelID);
			m_stageItems[i].ChangeMode (m_levelSystem.GetCurrentMode ());
			m_stageItems[i].SetStars (LevelScoreMgr.Instance.GetStarCounts (index, m_levelSystem.GetCurrentMode ()));
			m_stageItems[i].SetSelected (false);
			m_stageItems[i].SetPreview (GetStageItemPreview (levelID));
			m_stageItems[i].gameObject.SetActive (true);
		}
	}
	/// <summary>
	/// 初始化一些必要数据
	/// </summary>
	private void InitPageData () {
		TotalLevelCounts = m_levelSystem.GetTotalLevels ();

		// Ceiling division by hand. 14 levels give 14 / 6 = 2 and remainder 2. The remainder is
		// not zero, so there are 3 pages. 12 levels give exactly 2 pages with remainder 0.
		TotalPages = TotalLevelCounts / maxNumberInPage;
		leftNumberInPage = TotalLevelCounts % maxNumberInPage;
		isPerfectNumberInPage = leftNumberInPage == 0;

		if (!isPerfectNumberInPage) {
			TotalPages += 1;
		}

		// Keeps the page in range after the level count shrinks, for example after a difficulty
		// change.
		if (currentPage > TotalPages) {
			currentPage = 1;
		}
	}
	/// <summary>
	/// 定位到要显示的默认页
	/// </summary>
	/// <param name="levelIndex"></param>
	private void LocateCurrentPage (int levelIndex) {
		// Invalid indices, as judged by LevelSystem, fall back to the first page.
		if (!m_levelSystem.IsLevelValid (levelIndex)) {
			currentPage = 1;
		} else {
			// One-based index. Level index 7 gives 6 / 6 + 1 = page 2.
			currentPage = (levelIndex - 1) / maxNumberInPage + 1;
		}
	}
	/// <summary>
	/// 切页
	/// </summary>
	/// <param name="goLeft"></param>
	private void SwitchPage (bool goLeft) {
		// Clamped to 1..TotalPages, so clicks past either end leave the page unchanged.
		currentPage += goLeft ? -1 : 1;
		if (currentPage < 1) {
			currentPage = 1;
		}
		if (currentPage > TotalPages) {
			currentPage = TotalPages;
		}
	}

	/// <summary>
	/// 刷新左右按钮
	/// </summary>
	private void RefreshLeftRightButton () {
		// With a single page, both arrows are hidden.
		LeftButton.gameObject.SetActive (currentPage != 1);
		RightButton.gameObject.SetActive (currentPage != TotalPages);
	}

	/// <summary>
	/// Exactly one of the three buttons stays active for a known difficulty.
	/// </summary>
	private void SetModeBtnActive (GameDifficulty _difficulty, bool music = false) {
		if (music) {
			UnitySingleton<SoundManager>.Instance.PlaySound2D ("切换难度按钮");
		}

		if (_difficulty == GameDifficulty.Easy) {
			easyModeBtn.gameObject.SetActive (true);
			normalModeBtn.gameObject.SetActive (false);
			hardModeBtn.gameObject.SetActive (false);
		} else if (_difficulty == GameDifficulty.Normal) {
			easyModeBtn.gameObject.SetActive (false);
			normalModeBtn.gameObject.SetActive (true);
			hardModeBtn.gameObject.SetActive (false);
		} else if (_difficulty == GameDifficulty.Hard) {
			easyModeBtn.gameObject.SetActive (false);
			normalModeBtn.gameObject.SetActive (false);
			hardModeBtn.gameObject.SetActive (true);
		}
	}

	private void InitStageItemPreview () {
		// Walks every GameDifficulty value, so previews are loaded for all modes up front, not
		// just the current one.
		Array difficulties = Enum.GetValues (typeof (GameDifficulty));
		foreach (var value in difficulties) {
			var difficulty = (GameDifficulty) value;
			var levelIDs = LevelScoreMgr.Instance.GetLevelIDs (difficulty).OrderBy (i => i).ToList ();
			foreach (var levelID in levelIDs) {
				// Screenshots are loaded from Resources by level ID. A missing texture is skipped.
				var texture2d = Resources.Load ($"LevelScreenShot/{levelID}") as Texture2D;
				if (texture2d != null) {
					m_stageItemPreview.Add (levelID, texture2d);
				}
			}
		}

	}

	private Texture2D GetStageItemPreview (int levelID) {
		// Returns null when the level has no loaded screenshot, leaving the preview empty.
		m_stageItemPreview.TryGetValue (levelID, out var result);
		return result;
	}
}

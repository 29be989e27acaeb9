/*
 * Stage-selection window that lays level icons out in pages of six inside a horizontal ScrollRect.
 * OnInit builds every page once from the total level count. OnBeforeShow picks the page that holds
 * the current level and refreshes locks and stars. OnAfterShow measures the laid-out content and
 * grid, then scrolls to that page. Arrow clicks change page, refresh the icons and tween the
 * scroll; a difficulty click cycles the mode and refreshes. The page counts come from
 * InitPageData, which has to run before pages are built or clamped.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using System.Linq;
using Game;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

[UIResPath("UIPrefabs/Windows/StageSelect/Panel_ScrollStageSelect")]
public class PanelStageScrollSelect : BaseWindow, IWindowAnimation
{
    private List<StageItem> m_stageItems = new List<StageItem>();

    private Dictionary<int, List<StageItem>> m_stageItemDict = new Dictionary<int, List<StageItem>>();

    /// <summary>
    /// Maps a 1-based page number to the icons on that page; it is filled once by InitStageItem and
    /// reused by every refresh.
    /// </summary>
    private Dictionary<int, List<StageIcon>> m_stageIconDict = new Dictionary<int, List<StageIcon>>();

    /// <summary>
    /// Level screenshot textures keyed by level ID; only IDs that have a texture in Resources get
    /// an entry.
    /// </summary>
    private Dictionary<int, Texture2D> m_stageItemPreview = new Dictionary<int, Texture2D>();
    
    /// <summary>
    /// Content width, viewport width and grid cell size and spacing are measured in OnAfterShow and
    /// drive GetAmountOfPage.
    /// </summary>
    private float contentRectWidth;

    private float viewWidth;

    private float cellWidth;

    private float cellSpace;

    private ScrollRect sr;

    /// <summary>
    /// The running scroll tween, kept so a new page move can kill it first.
    /// </summary>
    private Tween pageT;

    private Transform StageSelect;

    private GameObject StageItemPrefab;

    private GameObject StageBigPrefab;

    private GameObject StageIconPrefab;

    private CanvasGroup m_rootCanvsGroup;

    private Button LeftButton;

    private Button RightButton;

    private Button easyModeBtn;

    private Button normalModeBtn;

    private Button hardModeBtn;

    private Transform ScrollViewContent;

    private Text currentStarsText;

    /// <summary>
    /// The 1-based page shown, kept between 1 and TotalPages by InitPageData and SwitchPage.
    /// </summary>
    private int currentPage = 1;

    private int TotalLevelCounts;
    
    private int TotalPages = 1;

    private const int maxNumberInPage = 6;

    /// <summary>
    /// Number of levels on a partly filled last page, 0 when the total divides evenly by six.
    /// </summary>
    private int leftNumberInPage;

    private int currentNumberInPage;

    private bool isPerfectNumberInPage;

    private LevelSystem m_levelSystem;

    public PanelStageScrollSelect()
    {
    }

    protected override void OnInitProperty(ref UIWindowProperty property)
    {
        property.windowType = UIWindowType.Normal;
        property.bgMaskMode = UIWindowBgMaskMode.Normal;
    }

    protected override void OnInit()
    {
        m_levelSystem = AppSystem.GetSystem<LevelSystem>();
        StageSelect = transform.Find("Scroll View/Viewport/Content");
        StageItemPrefab = Resources.Load("UIPrefabs/Windows/StageSelect/Stage") as GameObject;
        StageBigPrefab = Resources.Load("UIPrefabs/Windows/StageSelect/StageBig") as GameObject;
        StageIconPrefab = Resources.Load("UIPrefabs/Windows/StageSelect/StageIcon") as GameObject;
        ScrollViewContent = transform.Find("Scroll View/Viewport/Content");
        currentStarsText = transform.Find("StarDetail/Text").GetComponent<Text>();
        InitPageData();
        InitStageItem(m_levelSystem.GetTotalLevels());
        LeftButton = transform.Find("leftButton").GetComponent<Button>();
        RightButton = transform.Find("rightButton").GetComponent<Button>();
        m_rootCanvsGroup = GetComponent<CanvasGroup>();
        m_rootCanvsGroup.alpha = 0f;
        
        easyModeBtn = transform.Find("GameDifficulty/easyModeBtn").GetComponent<Button>();
        normalModeBtn = transform.Find("GameDifficulty/normalModeBtn").GetComponent<Button>();
        hardModeBtn = transform.Find("GameDifficulty/hardModeBtn").GetComponent<Button>();
        SetModeBtnActive(m_levelSystem.GetCurrentMode());
    }

    protected override void OnAfterShow(UIWindowContextData showData)
    {
        // Measured here rather than in OnInit so the RectTransforms report their laid-out sizes.
        sr = StageSelect.parent.parent.GetComponent<ScrollRect>();
        RectTransform rectTransform = StageSelect as RectTransform;
        contentRectWidth = rectTransform.rect.width;
        viewWidth = rectTransform.parent.GetComponent<RectTransform>().rect.width;
        GridLayoutGroup gridLayout = rectTransform.GetComponent<GridLayoutGroup>();
        cellWidth = gridLayout.cellSize.x;
        cellSpace = gridLayout.spacing.x;
        MoveToPage(currentPage);
    }

    /// <summary>
    /// Each page is one grid cell, so page p is shifted by p-1 cell widths plus spacing and scaled
    /// by the scrollable width. Example: a cell of 800, spacing of 20, content of 3280 and a view
    /// of 820 put page 3 at 1640/2460 ≈ 0.667. Clamp01 keeps the result a valid normalized
    /// position.
    /// </summary>
    private float GetAmountOfPage(int page)
    {
        return Mathf.Clamp01((page - 1) * (cellWidth + cellSpace) / (contentRectWidth - viewWidth));
    }

    /// <summary>
    /// The previous tween is killed without completing, so rapid clicks retarget from wherever the
    /// scroll is now.
    /// </summary>
    private void MoveToPage(int i)
    {
        if (pageT != null)
        {
            pageT.Kill(false);
        }
        float amountOfPage = GetAmountOfPage(i);
        pageT = sr.DOHorizontalNormalizedPos(amountOfPage, 0.1f, false).OnComplete(delegate
        {
            pageT = null;
        });
    }

    protected override void OnAfterHide(UIWindowContextData hideData)
    {
        UnitySingleton<SaveBGCamera>.Instance.SetGameBG();
    }

    protected override void OnBeforeShow(UIWindowContextData showData)
    {
        // Picks the page from the current level first. InitPageData then recomputes the totals and
        // falls back to page 1 if that page is out of range. Example: level index 13 gives (12 /
        // 6) + 1 = 3.
        LocateCurrentPage(m_levelSystem.GetCurrentLevelIndex());
        InitPageData();
        RefreshStageItem();
        RefreshLeftRightButton();
    }

    protected override void OnClickCollider(GameObject go)
    {
        base.OnClickCollider(go);
        if (go.name == "leftButton")
        {
            // The order matters: change the page, refresh icons and arrow visibility, then scroll
            // to the new page.
            SwitchPage(true);
            RefreshStageItem();
            RefreshLeftRightButton();
            Debug.Log("leftButton");
            MoveToPage(currentPage);
        }
        else if (go.name == "rightButton")
        {
            SwitchPage(false);
            RefreshStageItem();
            RefreshLeftRightButton();
            Debug.Log("rightButton");
            MoveToPage(currentPage);
        }
        else if (go.name == "easyModeBtn" || "normalModeBtn" == go.name || "hardModeBtn" == go.name)
        {
            NextMode();
        }
    }

    public void EnterAnimation(UIWindowContextData showData, Action onComplete)
    {
        DOTween.To(() => m_rootCanvsGroup.alpha, (float _alpha) => m_rootCanvsGroup.alpha = _alpha, 1f, 0.5f).OnComplete(delegate
        {
            onComplete();
        });
    }

    public void ExitAnimation(UIWindowContextData hideData, Action onComplete)
    {
        DOTween.To(()=> m_rootCanvsGroup.alpha, (float _alpha)=> m_rootCanvsGroup.alpha = _alpha, 0f, 0.5f).OnComplete(delegate
        {
            onComplete();
        });
        
    }

    protected override void OnBeforeHide(UIWindowContextData hideData)
    {
        // A PanelStageSecond window that is still open is hidden together with this one.
        UnitySingleton<UIManager>.Instance.HideWindow<PanelStageSecond>(true);
    }

    protected override void OnHide(UIWindowContextData hideData)
    {
        Reset();
    }

    private void Reset()
    {
        m_rootCanvsGroup.alpha = 0f;
    }

    /// <summary>
    /// The existing icons are reused rather than rebuilt; only page data, locks, stars, the star
    /// text and the background change with the new mode.
    /// </summary>
    private void NextMode()
    {
        GameDifficulty difficulty = m_levelSystem.NextMode();
        SetModeBtnActive(difficulty);
        InitPageData();
        RefreshStageItem();
        RefreshLeftRightButton();
        UnitySingleton<SaveBGCamera>.Instance.ChangeModeBG();
    }

    private void CalMaxStageItemCount()
    {
        int stageCount = 0;
        int stageEasyCount = LevelScoreMgr.Instance.GetTotalLevelCounts(GameDifficulty.Easy);
        int stageNormalCount = LevelScoreMgr.Instance.GetTotalLevelCounts(GameDifficulty.Normal);
        int stageHardCount = LevelScoreMgr.Instance.GetTotalLevelCounts(GameDifficulty.Hard);
    }

    /// <summary>
    /// Builds one StageBig per page and fills it with icons numbered from 1. Example: 14 levels
    /// give pages of 6, 6 and 2 holding indices 1–6, 7–12 and 13–14. InitPageData must already have
    /// run for the same total, and this may run only once, because Dictionary.Add throws on a page
    /// key that is already present.
    /// </summary>
    private void InitStageItem(int capacity = 0)
    {
        RefreshStarText();
        InitStageItemPreview();
        int pageItr = 1;
        for (int i = 0; i < capacity; i += maxNumberInPage)
        {
            List<StageIcon> _stageIconList = new List<StageIcon>();
            GameObject stageBig = UnityEngine.Object.Instantiate(StageBigPrefab);
            stageBig.transform.SetParent(StageSelect);
            // Only the last page of a total that does not divide evenly gets the remainder count.
            currentNumberInPage = (TotalPages == pageItr && !isPerfectNumberInPage) ? leftNumberInPage : maxNumberInPage;
            for (int j = 1; j <= currentNumberInPage; j++)
            {
                GameObject stageIconGo = UnityEngine.Object.Instantiate(StageIconPrefab);
                stageIconGo.transform.SetParent(stageBig.transform);
                StageIcon stageIcon = stageIconGo.GetComponent<StageIcon>();
                _stageIconList.Add(stageIcon);
                int bigLevelIndex = (pageItr - 1) * maxNumberInPage + j;
                int levelID = m_levelSystem.GetLevelIDByIndex(bigLevelIndex);
                stageIcon.SetLevelText(bigLevelIndex.ToString());
                stageIcon.SetStars(m_levelSystem.GetTotalStarsInBigLevel(bigLevelIndex));
                // The lock state is read from Easy-mode progress, the same way RefreshStageItem
                // reads it.
                stageIcon.Lock(!LevelScoreMgr.Instance.IsOpened(bigLevelIndex, GameDifficulty.Easy));
                stageIcon.SetIndex(bigLevelIndex);
            }
            m_stageIconDict.Add(pageItr, _stageIconList);
            pageItr++;
        }
    }

    private void RefreshStageItem()
    {
        foreach (KeyValuePair<int, List<StageIcon>> stageIconPage in m_stageIconDict)
        {
            foreach (StageIcon stageIcon in stageIconPage.Value)
            {
                stageIcon.Lock(!LevelScoreMgr.Instance.IsOpened(stageIcon.GetIndex(), GameDifficulty.Easy));
                stageIcon.SetStars(m_levelSystem.GetTotalStarsInBigLevel(stageIcon.GetIndex()));
            }
        }
        RefreshStarText();
    }

    private void RefreshStarText()
    {
        // Shown as "earned/max", for example "17/42".
        currentStarsText.text = LevelScoreMgr.Instance.GetTotalStars() + "/" + LevelScoreMgr.Instance.GetTotalMaxStars();
    }

    /// <summary>
    /// Example: 14 levels give 14 / 6 = 2 full pages with a remainder of 2, so TotalPages becomes
    /// 3; 12 levels give exactly 2 pages.
    /// </summary>
    private void InitPageData()
    {
        TotalLevelCounts = m_levelSystem.GetTotalLevels();
        TotalPages = TotalLevelCounts / maxNumberInPage;
        leftNumberInPage = TotalLevelCounts % maxNumberInPage;
        isPerfectNumberInPage = (leftNumberInPage == 0);

        if (!isPerfectNumberInPage)
            TotalPages++;

        if (currentPage > TotalPages)
            currentPage = 1;
    }

    /// <summary>
    /// Any index the level system rejects opens on page 1; otherwise index 6 maps to page 1 and
    /// index 7 to page 2.
    /// </summary>
    private void LocateCurrentPage(int levelIndex)
    {
        if (!m_levelSystem.IsLevelValid(levelIndex))
            currentPage = 1;
        else
            currentPage = (levelIndex - 1) / maxNumberInPage + 1;
    }

    /// <summary>
    /// Moves one page left or right, then clamps the result to 1..TotalPages.
    /// </summary>
    private void SwitchPage(bool goLeft)
    {
        currentPage = goLeft ? (currentPage -= 1) : (currentPage += 1);
        if (currentPage < 1)
            currentPage = 1;

        if (currentPage > TotalPages)
            currentPage = TotalPages;
    }

    private void RefreshLeftRightButton()
    {
        // Each arrow hides at its own end; with only one page, both arrows are hidden.
        LeftButton.gameObject.SetActive(currentPage != 1);
        RightButton.gameObject.SetActive(currentPage != TotalPages);
    }

    /// <summary>
    /// Only the button for the current mode is visible, and clicking any of them calls NextMode, so
    /// the three buttons act as one cycling toggle.
    /// </summary>
    private void SetModeBtnActive(GameDifficulty _difficulty)
    {
        if (_difficulty == GameDifficulty.Easy)
        {
            easyModeBtn.gameObject.SetActive(true);
            normalModeBtn.gameObject.SetActive(false);
            hardModeBtn.gameObject.SetActive(false);
        }
        else if (_difficulty == GameDifficulty.Normal)
        {
            easyModeBtn.gameObject.SetActive(false);
            normalModeBtn.gameObject.SetActive(true);
            hardModeBtn.gameObject.SetActive(false);
            
        }
        else if (_difficulty == GameDifficulty.Hard)
        {
            easyModeBtn.gameObject.SetActive(false);
            normalModeBtn.gameObject.SetActive(false);
            hardModeBtn.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Loads screenshots for every difficulty's level IDs in ascending order and skips IDs with no
    /// texture. Dictionary.Add throws if the same ID occurs under two difficulties.
    /// </summary>
    private void InitStageItemPreview()
    {
        var difficulties = Enum.GetValues(typeof(GameDifficulty));
        foreach (var difficulty in difficulties)
        {
            List<int> _levelIDs = LevelScoreMgr.Instance.GetLevelIDs((GameDifficulty) difficulty).OrderBy(id => id).ToList();

            foreach (int _id in _levelIDs)
            {
                Texture2D _tex = Resources.Load(string.Format("LevelScreenShot/{0}" , _id)) as Texture2D;
                if (null != _tex)
                    m_stageItemPreview.Add(_id, _tex);
            }
        }
    }

    /// <summary>
    /// Returns null when no preview was loaded for the ID.
    /// </summary>
    public Texture2D GetStageItemPreview(int levelID)
    {
        Texture2D val;
        m_stageItemPreview.TryGetValue(levelID, out val);
        return val;
    }
}

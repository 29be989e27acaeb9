// The start and the menus: boot, title, level picker, difficulty popup and starting a level, all run
// from scene 0 with the UI tapped as a player would; then the window manager's and the picker's rules.
using System.IO;
using System.Linq;
using Game.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the menus as a player would: it loads scene 0 through Host, waits set amounts of game
/// time, taps UI objects found by path, and then checks what UIManager reports. The checks cover
/// which windows are shown, alphas, lock flags, canvas sort orders and which mode background is
/// active. The private helpers build on each other: Boot loads and opens levels, ToPicker adds the
/// Start tap, and ToPopup adds an icon tap, so each test begins from the screen it checks. Config
/// and Ids build a LevelConfig text that Boot writes before loading, so a test picks how many
/// levels each difficulty has.
/// </summary>
public class ScreensTests : GameTest
{
    /// <summary>
    /// Returns the instance UIManager holds whether or not it is shown; tests use it on hidden
    /// windows such as PanelGamePlay to assert activeSelf is false.
    /// </summary>
    static T Window<T>() where T : BaseWindow => UIManager.Instance.GetWindow<T>();
    static bool Shown<T>() where T : BaseWindow => UIManager.Instance.IsWindowShown<T>();
    /// <summary>
    /// Find returns null for a missing path, so a bad path fails here with a
    /// NullReferenceException; the test that checks for absence calls transform.Find directly
    /// instead.
    /// </summary>
    static GameObject In<T>(string path) where T : BaseWindow => Window<T>().transform.Find(path).gameObject;
    /// <summary>
    /// A null list counts as no windows, and sorting by name makes the comparison ignore show
    /// order; for example, picker plus popup always gives PanelStageScrollSelect then
    /// PanelStageSecond.
    /// </summary>
    static string[] ShownNames() => (UIManager.Instance.GetAllShownWindows() ?? new BaseWindow[0]).Select(w => w.GetType().Name).OrderBy(n => n).ToArray();
    /// <summary>
    /// Searches inactive children too, and Single throws if no icon or more than one icon carries
    /// the index, so a missing or duplicated level fails loudly.
    /// </summary>
    static StageIcon Icon(int index) => Window<PanelStageScrollSelect>().GetComponentsInChildren<StageIcon>(true).Single(i => i.GetIndex() == index);
    /// <summary>
    /// The popup holds one item per difficulty; Single fails if that stops holding.
    /// </summary>
    static StageItem Item(GameDifficulty mode) => Window<PanelStageSecond>().GetComponentsInChildren<StageItem>(true).Single(i => i.GetDifficulty() == mode);
    static SaveBGCamera Backgrounds => SaveBGCamera.Instance;
    /// <summary>
    /// Tests expect exactly one entry here, so these arrays catch a mode background left on as well
    /// as a missing one.
    /// </summary>
    static GameObject[] ActiveBackgrounds => new[] { Backgrounds.gameBG, Backgrounds.easyBG, Backgrounds.normalBG, Backgrounds.hardBG }.Where(b => b.activeSelf).ToArray();

    // Boots from scene 0 (optionally with a LevelConfig of its own), with the given level IDs opened as earlier play would.
    void Boot(string levelConfig = null, params int[] opened)
    {
        // Written before LoadNow so the scene reads this config rather than the one already in the
        // temp Resources folder.
        if (levelConfig != null) File.WriteAllText(Path.Combine(temp, "Assets", "Resources", "Levels", "LevelConfig.txt"), levelConfig);
        Host.LoadNow(0);
        // Levels are opened after the load and before the wait, so the picker built later sees
        // them.
        foreach (var id in opened) LevelScoreMgr.Instance.SetLevelOpen(id);
        // The title appears after about 0.1 s and its button finishes fading by 0.65 s, so 0.7 s
        // leaves the title unlocked and ready for a tap.
        Host.Seconds(0.7f);
    }

    void ToPicker(string levelConfig = null, params int[] opened)
    {
        Boot(levelConfig, opened);
        Host.Tap(In<PanelGameStart>("StartButton"));
        // Covers the title's hide animation and the picker's show animation.
        Host.Seconds(1.1f);
    }

    void ToPopup(int index, string levelConfig = null, params int[] opened)
    {
        ToPicker(levelConfig, opened);
        Host.Tap(Icon(index).gameObject);
        // Long enough for the popup to finish showing; item taps made before then are ignored.
        Host.Seconds(0.6f);
    }

    /// <summary>
    /// For example, Config(2, 1, 0) gives "[[3],[1,2],[10001],[]]": the total comes first, then
    /// easy IDs from 1, normal IDs from 10001 and hard IDs from 20001.
    /// </summary>
    static string Config(int easy, int normal, int hard) =>
        "[[" + (easy + normal + hard) + "]," + Ids(easy, 0) + "," + Ids(normal, 10000) + "," + Ids(hard, 20000) + "]";
    static string Ids(int n, int offset) => "[" + string.Join(",", Enumerable.Range(offset + 1, n)) + "]";

    // Job 1
    [Fact]
    public void BootShowsTheTitleAfterATenthOfASecondWithItsStartButtonFadingInOverTheModeBackground()
    {
        Host.LoadNow(0);
        // At 0.05 s the title is not shown yet; by 0.15 s it is the only window shown.
        Host.Seconds(0.05f);
        Assert.False(Shown<PanelGameStart>());
        Host.Seconds(0.1f);
        Assert.Equal(new[] { "PanelGameStart" }, ShownNames());
        var button = In<PanelGameStart>("StartButton").GetComponent<Image>();
        // Mid-fade: the alpha is neither 0 nor 1 yet.
        Assert.InRange(button.color.a, 0.01f, 0.9f);
        Host.Seconds(0.5f);
        Assert.Equal(1f, button.color.a);
        // Easy is the mode in effect after boot, so its background is the one shown.
        Assert.Equal(new[] { Backgrounds.easyBG }, ActiveBackgrounds);
        Assert.All(new BaseWindow[] { Window<PanelGamePlay>(), Window<PanelStageScrollSelect>(), Window<PanelGameCompleted>() }, w => Assert.False(w.gameObject.activeSelf));
        Assert.Empty(Host.exceptions);
    }

    // Job 2
    [Fact]
    public void TappingStartHidesTheTitleAndShowsThePicker()
    {
        Boot();
        var title = Window<PanelGameStart>();
        Host.Tap(In<PanelGameStart>("StartButton"));
        Host.Seconds(1.1f);
        Assert.False(title.gameObject.activeSelf);
        Assert.Equal(new[] { "PanelStageScrollSelect" }, ShownNames());
        Assert.Equal(1f, Window<PanelStageScrollSelect>().GetComponent<CanvasGroup>().alpha);
        Assert.Empty(Host.exceptions);
    }

    // Job 3
    [Fact]
    public void PickerShowsPagesOfSixIconsWithStarsAndLocksAndCyclesTheDifficulty()
    {
        // Fourteen easy, three normal and one hard level, with level 2 opened as if earlier play
        // had unlocked it.
        Boot(Config(14, 3, 1), 2);
        LevelScoreMgr.Instance.SaveScore(1, 900, 3);
        LevelScoreMgr.Instance.SaveScore(10001, 500, 2);
        Host.Tap(In<PanelGameStart>("StartButton"));
        Host.Seconds(1.1f);

        var content = In<PanelStageScrollSelect>("Scroll View/Viewport/Content").transform;
        Assert.Equal(new[] { 6, 6, 2 }, Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponentsInChildren<StageIcon>(true).Length));
        // Matches the three stars saved for level 1 plus the two for 10001, out of three per level
        // across all 18 configured levels.
        Assert.Equal("5/54", In<PanelStageScrollSelect>("StarDetail/Text").GetComponent<Text>().text);
        Assert.Equal("1", Icon(1).levelText.text);
        Assert.Equal(new[] { 1f, 2f / 3f }, new[] { Icon(1).star1.fillAmount, Icon(1).star2.fillAmount });
        // Level 2 was opened by Boot; level 3 was not, so it is grayed and shows its lock.
        Assert.False(Icon(2).gray.useGray || Icon(2).lockImage.gameObject.activeSelf);
        Assert.True(Icon(3).gray.useGray && Icon(3).lockImage.gameObject.activeSelf);

        var left = In<PanelStageScrollSelect>("leftButton");
        var right = In<PanelStageScrollSelect>("rightButton");
        // On the first of three pages only the right arrow shows; two right taps reach the last
        // page.
        Assert.Equal((false, true), (left.activeSelf, right.activeSelf));
        Host.Tap(right);
        Host.Tap(right);
        Assert.Equal((true, false), (left.activeSelf, right.activeSelf));
        Host.Tap(left);
        Assert.Equal((true, true), (left.activeSelf, right.activeSelf));

        var levels = AppSystem.GetSystem<LevelSystem>();
        // Tapping the current mode's button moves to the next mode, Easy to Normal to Hard and
        // back to Easy. The Button search skips inactive objects, so only the new mode's button
        // should remain.
        foreach (var (button, next, background) in new[] { ("easyModeBtn", GameDifficulty.Normal, Backgrounds.normalBG), ("normalModeBtn", GameDifficulty.Hard, Backgrounds.hardBG), ("hardModeBtn", GameDifficulty.Easy, Backgrounds.easyBG) })
        {
            Host.Tap(In<PanelStageScrollSelect>("GameDifficulty/" + button));
            Assert.Equal(next, levels.GetCurrentMode());
            Assert.Equal(new[] { next.ToString().ToLower() + "ModeBtn" }, In<PanelStageScrollSelect>("GameDifficulty").GetComponentsInChildren<Button>().Select(b => b.name));
            Assert.Equal(new[] { background }, ActiveBackgrounds);
        }

        // A locked icon opens no popup.
        Host.Tap(Icon(3).gameObject);
        Host.Seconds(0.6f);
        Assert.Equal(new[] { "PanelStageScrollSelect" }, ShownNames());
        Assert.Empty(Host.exceptions);
    }

    // The picker is preloaded hidden and switched on by Start: UIGray's OnEnable grays a locked icon then.
    [Fact]
    public void ThePickerShownFromTheTitleGraysItsLockedIconOnly()
    {
        ToPicker();
        // With the default config and no levels opened, icon 2 is locked and gets the gray
        // material, while icon 1 keeps none.
        Assert.Equal("Game/UI/UIGray", Icon(2).GetComponent<Image>().material?.shader.name);
        Assert.Null(Icon(1).GetComponent<Image>().material);
    }

    // Job 4
    [Fact]
    public void UnlockedIconOpensThePopupWithAnItemPerDifficultyThatHasTheLevelAndTheMaskClosesIt()
    {
        // Level 2 exists as easy 2 and normal 10002 but not in hard, which has one level, so the
        // hard item is hidden. Only easy 2 was opened, so the normal item shows its lock.
        ToPopup(2, Config(3, 2, 1), 2);
        Assert.Equal(new[] { "PanelStageScrollSelect", "PanelStageSecond" }, ShownNames());
        Assert.True(Item(GameDifficulty.Easy).gameObject.activeSelf && !Item(GameDifficulty.Easy).lockImage.gameObject.activeSelf);
        Assert.True(Item(GameDifficulty.Normal).gameObject.activeSelf && Item(GameDifficulty.Normal).lockImage.gameObject.activeSelf);
        Assert.False(Item(GameDifficulty.Hard).gameObject.activeSelf);

        // The popup's mask closes it once the hide animation has run.
        Host.Tap(In<PanelStageSecond>("_WindowBg"));
        Host.Seconds(0.6f);
        Assert.Equal(new[] { "PanelStageScrollSelect" }, ShownNames());
        Assert.False(Window<PanelStageSecond>().gameObject.activeSelf);
        Assert.Empty(Host.exceptions);
    }

    // Job 5
    [Fact]
    public void TappingAnUnlockedItemStartsThatLevelInSceneOneWithTheHudOverTheGameBackground()
    {
        // Opening 10001 unlocks the normal item for level 1 under the default config.
        ToPopup(1, null, 10001);
        Host.Tap(Item(GameDifficulty.Normal).gameObject);
        Host.Seconds(1f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(10001, LevelCtr.instance.curLevelID);
        Assert.Equal(GameDifficulty.Normal, AppSystem.GetSystem<LevelSystem>().GetCurrentMode());
        Assert.Equal(new[] { "PanelGamePlay" }, ShownNames());
        Assert.Equal(new[] { Backgrounds.gameBG }, ActiveBackgrounds);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void ItemsStartNothingWhileLockedOrBeforeThePopupHasFinishedShowing()
    {
        ToPicker();
        Host.Tap(Icon(1).gameObject);
        // At 0.2 s the popup is still animating, so this Easy tap is ignored. The later Normal tap
        // lands after the animation but hits a locked item, so the game stays in scene 0.
        Host.Seconds(0.2f);
        Host.Tap(Item(GameDifficulty.Easy).gameObject);
        Host.Seconds(0.5f);
        Host.Tap(Item(GameDifficulty.Normal).gameObject);
        Host.Seconds(1f);
        Assert.Equal(new[] { "PanelStageScrollSelect", "PanelStageSecond" }, ShownNames());
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void WindowsAreLockedWhileTheyAnimateSoHideAndShowAreRefusedUntilTheAnimationEnds()
    {
        Host.LoadNow(0);
        // At 0.15 s the title is shown but still animating, so it is locked, and both the hide
        // call and the Start tap below are refused.
        Host.Seconds(0.15f);
        var title = Window<PanelGameStart>();
        Assert.True(title.IsLock);
        UIManager.Instance.HideWindow<PanelGameStart>();
        Host.Tap(In<PanelGameStart>("StartButton"));
        Host.Seconds(0.6f);
        Assert.True(Shown<PanelGameStart>());
        Assert.False(title.IsLock);

        // Showing a window that is already shown returns the same instance.
        Assert.Same(title, UIManager.Instance.ShowWindow<PanelGameStart>());
        UIManager.Instance.HideWindow<PanelGameStart>();
        // One step into the hide, the title no longer counts as shown but stays active and locked
        // until the animation ends. A show call in that span returns the instance without showing
        // it again.
        Host.Step();
        Assert.False(Shown<PanelGameStart>());
        Assert.True(title.gameObject.activeSelf && title.IsLock);
        Assert.Same(title, UIManager.Instance.ShowWindow<PanelGameStart>());
        Assert.False(Shown<PanelGameStart>());
        Host.Seconds(0.6f);
        Assert.False(title.gameObject.activeSelf || title.IsLock);
        Assert.True(Shown<PanelStageScrollSelect>());
    }

    [Fact]
    public void WindowsSitInTheirLayerRootsAboveEarlierWindowsAndTheTopOneGetsTheFocus()
    {
        ToPopup(1);
        var picker = Window<PanelStageScrollSelect>();
        var popup = Window<PanelStageSecond>();
        // Each window hangs under its layer's root, and all roots sit under UIManager's Root.
        Assert.Equal("NormalRoot", picker.transform.parent.name);
        Assert.Equal("PopupRoot", popup.transform.parent.name);
        Assert.Equal("TopRoot", Window<PanelGameCompleted>().transform.parent.name);
        Assert.Same(UIManager.Instance.Root.transform, popup.transform.parent.parent);
        // Sort orders start at 100 for the normal layer, 300 for popup and 400 for top.
        Assert.Equal((100, 300, 400), (picker.panelCanvas.sortingOrder, popup.panelCanvas.sortingOrder, Window<PanelGameCompleted>().panelCanvas.sortingOrder));
        Assert.Same(popup, UIManager.Instance.GetCurrentTopWindow());

        var hud = UIManager.Instance.ShowWindow<PanelGamePlay>();
        // A later window in the normal layer sorts one above the picker. The popup stays on top
        // because its layer is higher, not because it was shown last.
        Assert.Equal(101, hud.panelCanvas.sortingOrder);
        Assert.Same(popup, UIManager.Instance.GetCurrentTopWindow());
        UIManager.Instance.HideWindow<PanelStageSecond>(false);
        Assert.Same(hud, UIManager.Instance.GetCurrentTopWindow());
    }

    [Fact]
    public void EachWindowGetsTheMaskItsModeAsksForAndALockedWindowIgnoresItsMask()
    {
        Boot();
        Color Mask<T>() where T : BaseWindow => In<T>("_WindowBg").GetComponent<Image>().color;
        // The title's mask is fully clear, the completion window's is 30% black, and the HUD gets
        // no mask object.
        Assert.Equal(new Color(0, 0, 0, 0), Mask<PanelGameStart>());
        Assert.Equal(new Color(0, 0, 0, 0.3f), Mask<PanelGameCompleted>());
        Assert.Null(Window<PanelGamePlay>().transform.Find("_WindowBg"));

        Host.Tap(In<PanelGameStart>("StartButton"));
        Host.Seconds(1.1f);
        Host.Tap(Icon(1).gameObject);
        // One step in, the popup is still locked: its mask is 60% black and first among its
        // siblings, so it draws behind the content. A tap on it then is ignored even after a
        // second passes.
        Host.Step();
        Assert.Equal(new Color(0, 0, 0, 0.6f), Mask<PanelStageSecond>());
        Assert.Equal(0, In<PanelStageSecond>("_WindowBg").transform.GetSiblingIndex());
        Host.Tap(In<PanelStageSecond>("_WindowBg"));
        Host.Seconds(1f);
        Assert.True(Shown<PanelStageSecond>());
    }

    [Theory]
    [InlineData(6, new[] { 6 })]
    [InlineData(7, new[] { 6, 1 })]
    [InlineData(12, new[] { 6, 6 })]
    [InlineData(14, new[] { 6, 6, 2 })]
    public void PickerPagesHoldSixIconsTheLastTheRestAndTheArrowsScrollOnePageAtATime(int levels, int[] pages)
    {
        Boot(Config(levels, 1, 1));
        // The stand-in does no layout pass: the content gets the width its fitter would give it, a page per cell.
        var content = (RectTransform)In<PanelStageScrollSelect>("Scroll View/Viewport/Content").transform;
        // 1080 per page; for example, 14 levels make three pages and 3240 in width.
        content.sizeDelta = new Vector2(1080 * pages.Length, content.sizeDelta.y);
        Host.Tap(In<PanelGameStart>("StartButton"));
        Host.Seconds(1.1f);

        Assert.Equal(pages, Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponentsInChildren<StageIcon>(true).Length));
        Assert.Equal(Enumerable.Range(1, levels), content.GetComponentsInChildren<StageIcon>(true).Select(i => i.GetIndex()));
        var scroll = In<PanelStageScrollSelect>("Scroll View").GetComponent<ScrollRect>();
        var left = In<PanelStageScrollSelect>("leftButton");
        var right = In<PanelStageScrollSelect>("rightButton");
        for (int page = 1; page <= pages.Length; page++)
        {
            // Each right tap is given 0.2 s for the scroll to settle.
            if (page > 1) { Host.Tap(right); Host.Seconds(0.2f); }
            // For example, three pages give positions 0, 0.5 and 1; a single page is checked at 0
            // to avoid dividing by zero.
            Assert.Equal(pages.Length == 1 ? 0f : (page - 1f) / (pages.Length - 1), scroll.horizontalNormalizedPosition, 3);
            Assert.Equal((page > 1, page < pages.Length), (left.activeSelf, right.activeSelf));
        }
        Assert.Empty(Host.exceptions);
    }

    [Theory]
    [InlineData(6, 1)]
    [InlineData(7, 2)]
    public void BackFromALevelThePickerOpensAtThatLevelsPage(int index, int page)
    {
        var levels = Path.Combine(temp, "Assets", "Resources", "Levels");
        // Gives the chosen index a level file, so starting it loads like level 1.
        File.Copy(Path.Combine(levels, "Level1.txt"), Path.Combine(levels, "Level" + index + ".txt"));
        ToPopup(index, Config(14, 1, 1), index);
        var content = (RectTransform)In<PanelStageScrollSelect>("Scroll View/Viewport/Content").transform;
        content.sizeDelta = new Vector2(1080 * 3, content.sizeDelta.y);
        Host.Tap(Item(GameDifficulty.Easy).gameObject);
        Host.Seconds(1f);
        Host.Tap(In<PanelGamePlay>("Up/BackToHome"));
        Host.Seconds(1f);

        Assert.True(Shown<PanelStageScrollSelect>());
        // With three pages, index 6 is on page 1 at position 0 and index 7 on page 2 at 0.5.
        // Neither is the last page, so the right arrow stays visible.
        Assert.Equal((page - 1) / 2f, In<PanelStageScrollSelect>("Scroll View").GetComponent<ScrollRect>().horizontalNormalizedPosition, 3);
        Assert.Equal((page > 1, true), (In<PanelStageScrollSelect>("leftButton").activeSelf, In<PanelStageScrollSelect>("rightButton").activeSelf));
        Assert.Empty(Host.exceptions);
    }
}

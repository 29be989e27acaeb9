/*
 * Popup that lists, for the level index passed as show data, one stage item per difficulty: Easy,
 * Normal and Hard. OnInit creates the three items once. Each show calls Refresh, which asks
 * LevelSystem for the level ID at that index and difficulty. Items with no level are hidden. The
 * others get stars and lock state from LevelScoreMgr and a preview through the
 * PanelStageScrollSelect window. Items take clicks only from OnAfterShow until OnAfterHide. The
 * canvas group fades between 0 and 1 over half a second on enter and exit.
 */
using Game;
using Game.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[UIResPath("UIPrefabs/Windows/StageSelect/Panel_StageSecond")]
public class PanelStageSecond : BaseWindow, IWindowAnimation
{
    private GameObject StageItemPrefab;
    private Transform StageScroview;

    private CanvasGroup canvasGroup;
    private int index;
    /// <summary>
    /// Fixed order Easy, Normal, Hard. OnInit and Refresh both pair it with m_stageItems by the
    /// same i from 0 to 2, so item i keeps difficulty i for the window's life.
    /// </summary>
    private readonly List<GameDifficulty> defineDifficulty = new List<GameDifficulty>();
    private List<StageItem> m_stageItems = new List<StageItem>();
    private LevelSystem m_levelSystem;


    public PanelStageSecond () {
        defineDifficulty.Add (GameDifficulty.Easy);
        defineDifficulty.Add (GameDifficulty.Normal);
        defineDifficulty.Add (GameDifficulty.Hard);
    }
    protected override void OnInitProperty (ref UIWindowProperty property) {
        property.windowType = UIWindowType.Popup;
        property.bgMaskMode = UIWindowBgMaskMode.Black;
    }
    protected override void OnInit () {
        StageItemPrefab = Resources.Load ("UIPrefabs/Windows/StageSelect/Stage") as GameObject;
        StageScroview = transform.Find ("StageScrollview");
        canvasGroup = transform.GetComponent<CanvasGroup> ();
        // Starts transparent so EnterAnimation fades up from 0.
        canvasGroup.alpha = 0;

        for (int i = 0; i < 3; i++) {
            var stageItem = UnityEngine.Object.Instantiate (StageItemPrefab);
            stageItem.transform.SetParent (StageScroview);
            var stageItemScript = stageItem.GetComponent<StageItem> ();
            m_stageItems.Add (stageItemScript);
            stageItemScript.ChangeMode (defineDifficulty[i]);
        }
        m_levelSystem = AppSystem.GetSystem<LevelSystem> ();
    }
    protected override void OnBeforeShow (UIWindowContextData hideData) {
        // The show data must be a boxed int. The unboxing cast throws on any other type, including
        // null.
        this.index = (int) hideData.data;
        Refresh (index);
    }
    protected override void OnAfterHide (UIWindowContextData hideData) {
        // Hidden windows leave their items unclickable until the next OnAfterShow.
        CanClickStageItem (false);
    }
    protected override void OnAfterShow (UIWindowContextData showData) {
        CanClickStageItem (true);
    }
    protected override void OnClickCollider (GameObject go) {

    }

    protected override void OnClickBgMask () {
        Hide ();
    }
    public void EnterAnimation (UIWindowContextData showData, Action onComplete) {
        DOTween.To (
            () => {
                return canvasGroup.alpha;
            },
            (alpha) => {
                canvasGroup.alpha = alpha;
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
                return canvasGroup.alpha;
            },
            (alpha) => {
                canvasGroup.alpha = alpha;
            },
            0,
            .5f)
            .OnComplete (() => {
                onComplete ();
            });
    }
    private void CanClickStageItem (bool active) {
        foreach (var item in m_stageItems) {
            item.CanClick = active;
        }
    }
    private void Refresh (int index) {
        // Preview textures are looked up through the stage scroll-select window rather than loaded
        // here.
        var window = UIManager.Instance.GetWindow<PanelStageScrollSelect> (false);
        for (int i = 0; i < 3; i++) {
            var item = m_stageItems[i];
            var levelID = m_levelSystem.GetLevelIDByIndex (index, item.GetDifficulty ());
            // -1 means LevelSystem has no level for this index at this difficulty, so the item is
            // hidden instead of shown empty.
            if (levelID == -1) {
                item.gameObject.SetActive (false);
                continue;
            }
            item.SetLevelIndex (index);
            item.SetStars (LevelScoreMgr.Instance.GetStarCounts (index, item.GetDifficulty ()));
            item.SetSelected (false);
            item.SetPreview (window.GetStageItemPreview (levelID));
            // Locked is the inverse of IsOpened for this index and difficulty.
            item.SetLock (!LevelScoreMgr.Instance.IsOpened (index, item.GetDifficulty ()));
            item.gameObject.SetActive (true);
        }
    }
}

/*
 * Starts the game by initialising the SDK, game, ad and coroutine services, then preloading the
 * start, play and completion windows and the level stage.
 */
using Game;
using Game.UI;
using UnityEngine;

/// <summary>
/// 游戏管理器
/// </summary>
public class GameManager : UnitySingleton<GameManager>
{
    protected override void OnInit()
    {
        SDKManager.Instance.InitSDKManager();
        UnitySingleton<GameSystem>.Instance.Init();
        UnitySingleton<AdManager>.Instance.Init();
        UnitySingleton<CoroutineController>.Instance.Init();
        UnitySingleton<UIManager>.Instance.PreLoadWindow<PanelGameStart>();
        UnitySingleton<UIManager>.Instance.PreLoadWindow<PanelGamePlay>();
        AppSystem.GetSystem<LevelSystem>().PreLoadStage();
        UnitySingleton<UIManager>.Instance.PreLoadWindow<PanelGameCompleted>();
        // The start window opens 0.1 seconds later through CoroutineController, which is
        // initialised above.
        UnitySingleton<CoroutineController>.Instance.DelayDoAction(0.1f, () => {
            UIManager.Instance.ShowWindow<PanelGameStart>();
        });
    }
}

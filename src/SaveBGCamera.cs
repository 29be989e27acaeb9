/*
 * On init it gets LevelSystem through AppSystem, shows the background for the current mode and
 * hides the in-game background. ChangeModeBG returns from the game background by hiding it and
 * reading the current mode again. SetModeBG never touches gameBG, so each caller hides it
 * separately.
 */
using DG.Tweening;
using Game;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows exactly one of the three difficulty backgrounds, or the in-game background alone (SetGameBG).
/// </summary>
public class SaveBGCamera : UnitySingleton<SaveBGCamera>
{
    private LevelSystem m_levelSystem;

    public GameObject gameBG;
    public GameObject easyBG;
    public GameObject normalBG;
    public GameObject hardBG;

    protected override void OnInit()
    {
        m_levelSystem = AppSystem.GetSystem<LevelSystem>();
        SetModeBG(m_levelSystem.GetCurrentMode());
        gameBG.SetActive(false);
    }
    public void ChangeModeBG()
    {
        gameBG.SetActive(false);
        SetModeBG(m_levelSystem.GetCurrentMode());
    }

    public void SetGameBG()
    {
        gameBG.SetActive(true);
        easyBG.SetActive(false);
        normalBG.SetActive(false);
        hardBG.SetActive(false);
    }

    void SetModeBG(GameDifficulty _difficulty)
    {
        switch (_difficulty)
        {
            case GameDifficulty.Easy:
                easyBG.SetActive(true);
                normalBG.SetActive(false);
                hardBG.SetActive(false);
                break;
            case GameDifficulty.Normal:
                easyBG.SetActive(false);
                normalBG.SetActive(true);
                hardBG.SetActive(false);
                break;
            // Any difficulty other than Easy or Normal shows the hard background.
            default:
                easyBG.SetActive(false);
                normalBG.SetActive(false);
                hardBG.SetActive(true);
                break;
        }
    }
}

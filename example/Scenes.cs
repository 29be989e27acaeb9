// The host's part of loading a scene: the root objects that the game's two scenes hold, built as
// the Unity player would load them (the scenes themselves are engine files and are not written).
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Scenes
{
    /// <summary>Registers scene "Game" (build index 0) and the level scene (build index 1).</summary>
    public static void Register()
    {
        Host.RegisterScene(0, "Game", BuildGame);
        Host.RegisterScene(1, "Level", BuildLevel);
    }

    static GameObject Camera(string name)
    {
        var go = new GameObject(name) { tag = "MainCamera" };
        var cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 10f;
        go.transform.position = new Vector3(0, 0, -10);
        return go;
    }

    static void EventSystem() => new GameObject("EventSystem", typeof(EventSystem), typeof(MyInputModule));

    public static void BuildGame()
    {
        new GameObject("GameManager", typeof(GameManager));
        var bgRoot = new GameObject("SaveBGCamera");
        GameObject Background(string name)
        {
            var bg = new GameObject(name, typeof(SpriteRenderer));
            bg.transform.SetParent(bgRoot.transform, false);
            return bg;
        }
        var saveBG = bgRoot.AddComponent<SaveBGCamera>();
        saveBG.gameBG = Background("gameBG");
        saveBG.easyBG = Background("easyBG");
        saveBG.normalBG = Background("normalBG");
        saveBG.hardBG = Background("hardBG");
        EventSystem();
        Camera("Main Camera");
    }

    public static void BuildLevel()
    {
        var cam = Camera("Main Camera");
        cam.AddComponent<ProCamera2D>();
        cam.AddComponent<ProCamera2DCameraWindow>();
        cam.AddComponent<MainCamera>();
        var level = new GameObject("LevelCtr").AddComponent<LevelCtr>();
        level.mainCam = cam.GetComponent<Camera>();
        level.itemsRoot = new GameObject("Items").transform;
        level.firstShowCamRoot = new GameObject("FsCamsRoot").transform;
        var player = new GameObject("PlayerCtr");
        player.AddComponent<PlayerCtr>().lr = player.AddComponent<LineRenderer>();
        EventSystem();
    }
}

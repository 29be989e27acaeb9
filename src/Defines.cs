/*
 * Holds shared path, name and key strings. levelScenePath depends on Application.dataPath at
 * runtime, so it is static readonly rather than const.
 */
using UnityEngine;

public static class Defines
{
    public const string prefabsFolderPath = "Prefabs/";
    public const string levelPreName = "Level";
    public const string fileSuffix = ".txt";

    public const string firstShowCamPath = "Prefabs/FirstShowCam";
    public const string resourcesLevelsPath = "Levels/";
    public static readonly string levelScenePath = Application.dataPath + "/Resources/Levels/";


    public const string PlayerScoreRecord = "PlayerScoreRecord";
    public const string levelConfigName = "LevelConfig";

    public const string spriteAtalasFolderPath = "SpritesAtlas/";
}

/*
 * Holds the scene names Game, DefaultScene and Init as string constants.
 */
using Game;
using UnityEngine;

/// <summary>
/// 游戏场景定义
/// </summary>
public class GameSceneDefine
{
    public const string Game = "Game";
    public const string DefaultScene = "DefaultScene";
    public const string Init = "Init";
}

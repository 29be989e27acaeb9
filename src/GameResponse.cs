/*
 * Shared event hub: components subscribe to these singleton delegates for level reset, camera
 * movement, scoring, skin changes and presses.
 */
using System;
using Game;
using UnityEngine;

public class GameResponse : Singleton<GameResponse>
{
    public Action onLevelReSet;//关卡重置时，所有物体回归到未点击开始的位置
    public Action onLevelCameraMoveFinish;
    public Action<ScoreInfo> onCubePushed;
    public Action<ScoreInfo> onLevelPass;   //游戏通关
    public Action<ScoreInfo> onLevelFinish;   //游戏通关

    public Action<int> onChangeSkin;
    //点击和抬起响应事件
    public Action<Vector2> onPressDown;
    public Action<Vector2> onPressUp;
}

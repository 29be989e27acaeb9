/*
 * When GameResponse raises onLevelCameraMoveFinish at the end of the level's opening camera moves,
 * activates this camera's object if needed and clears every ProCamera2D target.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

/// <summary>
/// 主摄像机，里面有Pro-camera控制视角
/// </summary>
public class MainCamera : MonoBehaviour
{
    private void Awake()
    {
        //走子开始镜头代码
        Game.Singleton<GameResponse>.Instance.onLevelCameraMoveFinish += OnCamerasMove;
    }
    private void OnDestroy()
    {
        Game.Singleton<GameResponse>.Instance.onLevelCameraMoveFinish -= OnCamerasMove;
    }
    //多机切换后自动切换到主摄像机
    private void OnCamerasMove()
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
        GetComponent<ProCamera2D>().RemoveAllCameraTargets(0f);
    }
}

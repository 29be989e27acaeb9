/*
 * Stores the current skin index in a singleton. Instance creates a persistent GameObject if none
 * has registered yet, and Awake adopts a scene instance only when the slot is empty. SetSkinIndex
 * saves the index and raises onChangeSkin when it has subscribers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// 小球皮肤切换
/// </summary>
public class SkinMgr : MonoBehaviour
{
    private static SkinMgr instance;
    public static SkinMgr Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = new GameObject("SkinMgr");
                instance = obj.AddComponent<SkinMgr>();
                // Only the auto-created object is kept across scene loads. An instance placed in a
                // scene and registered in Awake is not.
                DontDestroyOnLoad(obj);
            }

            return instance;
        }
    }

    public int curSkinIndex;

    private void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
    }

    public void SetSkinIndex(int index)
    {
        curSkinIndex = index;
        Game.Singleton<GameResponse>.Instance.onChangeSkin?.Invoke(index);
    }




}

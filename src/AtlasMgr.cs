/*
 * Provides sprites by name from a skin atlas loaded from Resources, through a singleton component
 * that is created lazily.
 */
using UnityEngine;
using UnityEngine.U2D;
using LitJson;



//Atlas获取管理类
public class AtlasMgr : MonoBehaviour
{
    static AtlasMgr instance;
    /// <summary>
    /// On first access, creates a new GameObject carrying this component if none has registered
    /// itself in Awake.
    /// </summary>
    public static AtlasMgr Instance 
    { 
        get
        {
            if (instance == null)
            {
                instance = new GameObject("AltasMgr").AddComponent<AtlasMgr>();
            }
            return instance;
        }
    }

    public SpriteAtlas gameSkin0;
    public int curSkinIndex = 0;

    private void Awake()
    {
        if(instance != null)
        {
            return;
        }
        instance = this;
    }
   

    private void Start()
    {
        //加载图集
        gameSkin0 = Resources.Load<SpriteAtlas>("SpritesAtlas/GameSkin0");
    }

    // 加载游戏组件皮肤（获取sprite的名称需与之前string的皮肤名称完全相同）
    public Sprite GetCurSkinGame(string skinName)
    {

        // Only skin index 0 is handled; any other index yields null. gameSkin0 is loaded in Start,
        // so a call made before Start finds it null.
        if (curSkinIndex == 0)
        {
            return gameSkin0.GetSprite(skinName);
        }

        return null;
    }

}

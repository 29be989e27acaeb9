/*
 * Swaps sprites on the listed renderers when the skin-change event fires. It subscribes in Start
 * and unsubscribes in OnDestroy.
 */
using Game;
using System.Collections.Generic;
using UnityEngine;

public class ItemsSkinsCtr : MonoBehaviour
{

    public string[] spritesName;
    public List<SpriteRenderer> srs;

    // Use this for initialization
    void Start()
    {
        Game.Singleton<GameResponse>.Instance.onChangeSkin += ChangeSkin;
    }

    private void OnDestroy()
    {
        Game.Singleton<GameResponse>.Instance.onChangeSkin -= ChangeSkin;
    }

    public void ChangeSkin(int skinIndex)
    {
        if (srs != null)
        {
            for (int i = 0; i < srs.Count; i++)
            {
                // srs and spritesName are paired by index, so spritesName needs at least srs.Count
                // entries. Each sprite comes from AtlasMgr's current skin.
                srs[i].sprite = AtlasMgr.Instance.GetCurSkinGame(spritesName[i]);
            }
        }
    }
}

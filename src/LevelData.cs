/*
 * Holds one parsed level: item types, their matching data, and scene settings.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelData
{
    public List<ItemsTpye> itemsTypes;
    public SceneData sceneData;

    public List<ItemsData> itemsDatas;
}

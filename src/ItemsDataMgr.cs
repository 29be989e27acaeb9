using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 存放不同物品的信息
/// </summary>
public class ItemsDataMgr : MonoBehaviour
{
    //预制体字典
    static Dictionary<ItemsTpye, GameObject> prefabs = new Dictionary<ItemsTpye, GameObject>();
    /// <summary>
    /// 借助物体信息和table自动获取对应的类
    /// </summary>
    /// <param name="o"></param>
    /// <returns></returns>
    public static ItemsData GetItemData(GameObject o)
    {
        // The object must carry ItemTypeOnGameObj, and its type must have an ItemsTable entry.
        // Otherwise this throws.
        ItemsTpye itemType = o.GetComponent<ItemTypeOnGameObj>().itemTpye;
        System.Type type = ItemsTable.table[itemType].dataType;
        // The data class needs a public parameterless constructor for Activator to create it.
        ItemsData itemData = (ItemsData)System.Activator.CreateInstance(type);
        itemData.SetItemsDataFromGameObject(o, itemType);
        return itemData;
    }

    /// <summary>
    /// 借助物体信息和table自动生成对应实例
    /// </summary>
    /// <param name="data"></param>
    /// <param name="parent"></param>
    /// <param name="siblingIndex"></param>
    /// <returns></returns>
    public static GameObject InitItem(ItemsData data, Transform parent = null, int siblingIndex = -1)
    {
        // With no parent given, objects go under the scene object named "Items". If that object
        // doesn't exist, Find returns null and this throws.
        if (parent == null)
        {
            parent = GameObject.Find("Items").transform;
        }
        ItemsTpye itemType = data.itemsTpye;
        GameObject prefab = null;
        // Prefabs are cached per type in a static dictionary, so each one is loaded from Resources
        // only once per run.
        if (prefabs.ContainsKey(itemType))
        {
            prefab = prefabs[itemType];
        }
        else
        {
            // The path is built as Resources/Prefabs/ plus the name from the table. If the prefab
            // is missing, null is cached and Instantiate then fails.
            prefab = Resources.Load<GameObject>(Defines.prefabsFolderPath + ItemsTable.table[itemType].prefabName);
            prefabs.Add(itemType, prefab);
        }

        // Passing false keeps the prefab's local transform under the parent rather than its world
        // position.
        GameObject go = Instantiate(prefab, parent, false);
        // A negative siblingIndex keeps the default, which puts the object last among its siblings.
        if (siblingIndex >= 0)
        {
            go.transform.SetSiblingIndex(siblingIndex);
        }
        return go;
    }
}

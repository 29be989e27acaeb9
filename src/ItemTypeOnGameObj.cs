using UnityEngine;

/// <summary>
/// 物体拥有自己所对应的种类
/// </summary>
public class ItemTypeOnGameObj : MonoBehaviour
{
    /// <summary>
    /// This is the key used by GetItemData to look up the item's data class.
    /// </summary>
    public ItemsTpye itemTpye;
}

/*
 * Shared UI settings: a constant root prefab path, a mutable path-attribute flag and an initially
 * empty exclude-tag array.
 */
namespace Game.UI
{
    /// <summary>
    /// 一些约定的UI相关路径
    /// </summary>
    public class UIResourceDefine {

        public const string uiRootPrefabPath = "UIPrefabs/UI Root";

        public static bool usePathAttribute = true;
        //排除tag
        public static string[] excludeTagsForUIRoot = new string[0];
    }
}

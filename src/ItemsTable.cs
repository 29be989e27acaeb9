/*
 * Maps each ItemsTpye to the prefab name that ItemsDataMgr.InitItem loads from Resources under
 * Defines.prefabsFolderPath, and to the ItemsData subclass that ItemsDataMgr.GetItemData creates
 * with Activator.CreateInstance. Adding an item kind needs a constant, an entry in table, a prefab
 * of that name and a data class with a parameterless constructor; a kind with no entry makes both
 * ItemsDataMgr methods throw KeyNotFoundException.
 */
using System.Collections.Generic;

/// <summary>
/// 物品对应表
/// </summary>
public static class ItemsTable
{
    public const string prefabName_PlayerBall = "Ball";
    public const string prefabName_Boomb = "Boomb";
    public const string prefabName_HangingBlock = "HangingBlock";
    public const string prefabName_Car = "Car";
    public const string prefabName_CircleRing = "CircleRing";
    /// <summary>
    /// The prefab name here does not match the key name, so InitItem loads the prefab named "CT"
    /// for ItemsTpye.Magnet.
    /// </summary>
    public const string prefabName_Magnet = "CT";
    public const string prefabName_Cube = "Cube";
    public const string prefabName_Fan = "Fan";
    public const string prefabName_Ground = "Ground";
    /// <summary>
    /// Vortex items load the "PairVortex" prefab; SwitchVortex has its own prefab below.
    /// </summary>
    public const string prefabName_Vortex = "PairVortex";
    public const string prefabName_Rope = "Rope";
    public const string prefabName_SpeedUpArea = "SpeedUpArea";
    public const string prefabName_SwitchMoveBlock = "SwitchMoveBlock";
    public const string prefabName_SwitchScaleBlock = "SwitchScaleBlock";
    public const string prefabName_Plank = "Plank";
    public const string prefabName_BoundsLine = "BoundsLine";
    public const string prefabName_Ground2 = "Ground2";
    public const string prefabName_SwitchFan = "SwitchFan";
    public const string prefabName_SwitchVortex = "SwitchPairVortex";
    /// <summary>
    /// Keyed by item kind, so each kind has at most one entry; the collection initializer throws at
    /// type initialization if a key is repeated. Magnet uses the general RigibodyItemsData rather
    /// than a class of its own, so it stores only what that class reads.
    /// </summary>
    public static readonly Dictionary<ItemsTpye, ItemValues> table = new Dictionary<ItemsTpye, ItemValues>(){
    {ItemsTpye.PlayerBall, new ItemValues(){prefabName=prefabName_PlayerBall,dataType=typeof(BallData) } },
    {ItemsTpye.Boomb, new ItemValues(){prefabName=prefabName_Boomb,dataType=typeof(BoombData) } },
    {ItemsTpye.HangingBlock, new ItemValues(){prefabName=prefabName_HangingBlock,dataType=typeof(HangingBlockData) } },
    {ItemsTpye.Car, new ItemValues(){prefabName=prefabName_Car,dataType=typeof(CarData) } },
    {ItemsTpye.CircleRing, new ItemValues(){prefabName=prefabName_CircleRing,dataType=typeof(CircleRingData) } },
    {ItemsTpye.Magnet, new ItemValues(){prefabName=prefabName_Magnet,dataType=typeof(RigibodyItemsData) } },
    {ItemsTpye.Cube, new ItemValues(){prefabName=prefabName_Cube,dataType=typeof(CubeData) } },
    {ItemsTpye.Fan, new ItemValues(){prefabName=prefabName_Fan,dataType=typeof(FanData) } },
    {ItemsTpye.Ground, new ItemValues(){prefabName=prefabName_Ground,dataType=typeof(GroundData) } },
    {ItemsTpye.Vortex, new ItemValues(){prefabName=prefabName_Vortex,dataType=typeof(VortexData) } },
    {ItemsTpye.Rope, new ItemValues(){prefabName=prefabName_Rope,dataType=typeof(RopeData) } },
    {ItemsTpye.SpeedUpArea, new ItemValues(){prefabName=prefabName_SpeedUpArea,dataType=typeof(SpeedUpData) } },
    {ItemsTpye.SwitchMoveBlock, new ItemValues(){prefabName=prefabName_SwitchMoveBlock,dataType=typeof(SwitchMoveBlockData) } },
    {ItemsTpye.SwitchScaleBlock, new ItemValues(){prefabName=prefabName_SwitchScaleBlock,dataType=typeof(SwitchScaleBlockData) } },
    {ItemsTpye.Plank, new ItemValues(){prefabName=prefabName_Plank,dataType=typeof(PlankData) } },
    {ItemsTpye.BoundsLine, new ItemValues(){prefabName=prefabName_BoundsLine,dataType=typeof(BoundsLineData) } },
    {ItemsTpye.Ground2, new ItemValues(){prefabName=prefabName_Ground2,dataType=typeof(Ground2Data) } },
    {ItemsTpye.SwitchFan, new ItemValues(){prefabName=prefabName_SwitchFan,dataType=typeof(FanSwitchData) } },
    {ItemsTpye.SwitchVortex, new ItemValues(){prefabName=prefabName_SwitchVortex,dataType=typeof(SwitchVortexData) } }
  };
}

/// <summary>
/// One table row: prefabName is appended to the prefabs folder path, and dataType must derive from
/// ItemsData because GetItemData casts the new instance to it.
/// </summary>
public class ItemValues
{
    public string prefabName;//预制体名
    public System.Type dataType;//数据类
}

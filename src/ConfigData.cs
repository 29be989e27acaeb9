using UnityEngine;

/// <summary>
/// Unity serializes enum fields by their integer value, so reordering or inserting members changes
/// saved data.
/// </summary>
public enum Ferr2D_ColliderMode : int
{
    None,
    Polygon2D,
    Edge2D,
    Mesh3D,
}
/// <summary>
/// Implicit values from 0 in declaration order. Changing the order alters stored values.
/// </summary>
public enum Ferr2DT_ColorType : int
{
    SolidColor,

    Gradient,

    DistanceGradient,

    PreserveVertColor,
}


/// <summary>
/// Implicit values: Closed is 0, Skirt 1, None 2.
/// </summary>
public enum Ferr2DT_FillMode
{
    /// <summary>
    /// 封闭线路，闭合线，闭合线，形成一个完整凸包
    /// </summary>
    Closed,

    /// <summary>
    /// 只在线构成的形状周边创建可填充的内容
    /// </summary>
    Skirt,

    /// <summary>
    /// 不会创建填充类型的数据或碰撞体
    /// </summary>
    None,

    InvertedClosed,

    FillOnlyClosed,

     FillOnlySkirt,
}


/// <summary>
/// Sides are 0 to 3.
/// </summary>
public enum Ferr2DT_TerrainDirection : int
{
    Top = 0,
    Left = 1,
    Right = 2,
    Bottom = 3,

    /// <summary>
    /// None is 100, kept apart from the side values.
    /// </summary>
    None = 100,
}

/// <summary>
/// Explicit values 0 to 6 keep stored data stable if members are reordered.
/// </summary>
public enum Ferr2D_CapColliderType : int
{
    /// <summary>
    /// 矩形还是实体
    /// </summary>
    Rectangle = 0,

    /// <summary>
    /// 圆或什么
    /// </summary>
    Circle = 1,

    /// <summary>
    /// 链接角落
    /// </summary>
    Connected = 2,

    /// <summary>
    /// 边缘在角落尖锐
    /// </summary>
    ConnectedSharp = 3,

    /// <summary>
    /// 当它们相交时锐化边缘
    /// </summary>
    IntersectionSharp = 4,

    /// <summary>
    /// 当它们接合在顶部时锐化边缘
    /// </summary>
    IntersectionTop = 5,

    /// <summary>
    /// 边缘尖锐
    /// </summary>
    IntersectionEdge = 6,
}


public interface Ferr2D_IPath
{
        /// <summary>
        /// aFullRebuild asks for a complete rebuild.
        /// </summary>
        void Build(bool aFullRebuild);
}

public enum Ferr2D_SectionMode : int
{
    /// <summary>
    /// 该节总是被绘制
    /// </summary>
    Normal = 0,

    /// <summary>
    /// 仅在生成器不在反转模式时才绘制
    /// </summary>
    Invert = 1,

    /// <summary>
    /// 该剖面永远不会被绘制
    /// </summary>
    None = 2,
}

/// <summary>
/// 选择创造模式
/// </summary>
public enum PC2DAddOrRemoveCameraTarget
{
    Add,
    Remove
}

#region 通用sdk内容
/// <summary>
/// 设置跟踪名字
/// 通用sdk.
/// </summary>
public enum SDKPropertyType
{
    /// <summary>
    /// 设置跟踪玩家信息需要更新的字段.
    /// </summary>
    SetUserProperty = 0,
    /// <summary>
    /// The set added property.
    /// </summary>
    SetAddedProperty = 1,//+=
    /// <summary>
    /// The set once property.
    /// </summary>
    SetOnceProperty = 2,
}
/// <summary>
/// Sdktarget layout.
/// </summary>
public enum SDKTargetLayout
{
    /// <summary>
    /// Add_s padded_ bottom.
    /// </summary>
    ADPOS_BOTTOM = 0,
    /// <summary>
    /// Add_s padded_ bottom_ left.
    /// </summary>
    ADPOS_BOTTOM_LEFT = 1,
    /// <summary>
    /// Add_s padded_ bottom_ right.
    /// </summary>
    ADPOS_BOTTOM_RIGHT = 2,
    /// <summary>
    /// The adpos_ top.
    /// </summary>
    ADPOS_TOP = 3,
    /// <summary>
    /// Add_s padded_ top_ left.
    /// </summary>
    ADPOS_TOP_LEFT = 4,
    /// <summary>
    /// Add_s padded_ top_ right.
    /// </summary>
    ADPOS_TOP_RIGHT = 5
}
#endregion

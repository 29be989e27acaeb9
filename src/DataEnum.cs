/// <summary>
/// Kinds of level items, numbered implicitly from None as 0 upward, so inserting or reordering
/// members changes their numbers.
/// </summary>
public enum ItemsTpye
{
    None,

    PlayerBall,

    Boomb,

    HangingBlock,

    Car,

    CircleRing,

    Magnet,

    Cube,

    Fan,

    Ground,

    Vortex,

    Rope,

    SpeedUpArea,

    SwitchMoveBlock,

    SwitchScaleBlock,

    Plank,

    BoundsLine,

    Ground2,

    SwitchFan,

    SwitchVortex,
}


public enum GameDifficulty
{
    Easy,

    Normal,

    Hard
};

/*
 * Holds a save-friendly copy of a Ferr.PointControl with its control handles stored as Vec2. One
 * constructor builds it from a PointControl, and ToPointControl converts it back. The
 * parameterless constructor leaves radius at 1 and sets the type to Sharp.
 */
using UnityEngine;



public class PointControlForSave
{
    public float radius = 1f;
    public Vec2 controlNext;
    public Vec2 controlPrev;
    public Ferr.PointType type;


    public PointControlForSave(Ferr.PointType aType, float aRadius, Vec2 aControlPrev, Vec2 aControlNext)
    {
        type = aType;
        radius = aRadius;

        controlNext = aControlNext;

        controlPrev = aControlPrev;
    }

    /// <summary>
    /// 给Json用的吧
    /// </summary>
    public PointControlForSave()
    {
        type = Ferr.PointType.Sharp;
    }

    public PointControlForSave(Ferr.PointControl p)
    {
        radius = p.radius;
        controlNext = new Vec2(p.controlNext);
        controlPrev = new Vec2(p.controlPrev);
        type = p.type;
    }



    public Ferr.PointControl ToPointControl()
    {
        // The handles are passed in next-then-prev order. This class's own four-argument
        // constructor takes them in prev-then-next order.
        return new Ferr.PointControl(type, radius, controlNext.ToVector2(), controlPrev.ToVector2());
    }
}

// Stand-in for the Ferr2D terrain plug-in (namespace Ferr and Ferr2DT_PathTerrain): holds a terrain's path
// points with their point controls (type, radius, control handles) and lets them be read, cleared and added;
// it doesn't build meshes or colliders from the path (no rendering, no physics).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ferr
{
    public enum PointType { Sharp }

    [Serializable]
    public class PointControl
    {
        public PointType type;
        public float radius = 1f;
        public Vector2 controlNext;
        public Vector2 controlPrev;

        public PointControl() { }
        public PointControl(PointType aType, float aRadius, Vector2 aControlNext, Vector2 aControlPrev)
        {
            type = aType; radius = aRadius; controlNext = aControlNext; controlPrev = aControlPrev;
        }
    }

    [Serializable]
    public class Path2D
    {
        public List<Vector2> points = new List<Vector2>();
        public List<PointControl> controls = new List<PointControl>();

        public List<Vector2> GetPoints() => new List<Vector2>(points);
        public void Clear() { points.Clear(); controls.Clear(); }

        internal void Add(Vector2 aPoint, PointControl aControl, int aAtIndex = -1)
        {
            if (aAtIndex < 0 || aAtIndex > points.Count) aAtIndex = points.Count;
            points.Insert(aAtIndex, aPoint);
            controls.Insert(aAtIndex, aControl ?? new PointControl());
        }
    }
}

public class Ferr2DT_PathTerrain : MonoBehaviour
{
    public Ferr.Path2D PathData = new Ferr.Path2D();

    public void AddPoint(Vector2 aPoint, int aAtIndex = -1, Ferr.PointType aType = Ferr.PointType.Sharp)
        => PathData.Add(aPoint, new Ferr.PointControl(aType, 1f, Vector2.zero, Vector2.zero), aAtIndex);
}

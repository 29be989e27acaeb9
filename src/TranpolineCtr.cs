/*
 * Draws a springy line between two end transforms and dents it where colliders rest on it. Each
 * LateUpdate an area overlap below the line collects colliders. Their bottom-centre points become
 * sorted, pruned control points. A cubic Bezier chain, or a Catmull-Rom spline, through head,
 * those points and tail then sets the y of evenly spaced samples. The LineRenderer draws the
 * samples, and then each sample takes one damped spring step toward its rest height, so the line
 * springs back once the colliders leave. Init has to run before LateUpdate, and hasInit enforces
 * this.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class TranpolineCtr : MonoBehaviour
{
    [Header("头跟尾")]
    [SerializeField]
    public Transform head, tail;

    /// <summary>
    /// head0 and tail1 are phantom points at indices -2 and Count+1 of _GetPoints, used only as
    /// outer Catmull-Rom neighbours. Init places them 0.2 outside head and tail in x.
    /// </summary>
    private Vector3 head0;
    private Vector3 tail1;

    private Vector3 v3Temp = Vector3.zero;
    private Vector2 v2Temp = Vector2.zero;

    /// <summary>
    /// Lower corner of the overlap box, 5 units below tail. The box spans from head down to this
    /// point.
    /// </summary>
    private Vector2 tailDown;

    /// <summary>
    /// Buffer handed to LineRenderer.SetPositions. Its length matches ps and the renderer's
    /// positionCount.
    /// </summary>
    private Vector3[] resultPoints;

    private Points[] ps;

    /// <summary>
    /// Step length between samples: the total length of the path head → control points → tail,
    /// divided by points. With head at x 0, tail at x 10 and no control points it is 10/200 = 0.05.
    /// </summary>
    private float dis;

    /// <summary>
    /// World z of this transform, given to every sample in Init.
    /// </summary>
    private float z;

    /// <summary>
    /// Holds this frame's hit points. _ModifyControlPoints sorts and removes entries from this same
    /// list, because it makes controlPoints refer to it.
    /// </summary>
    public List<Vector3> testpoints;

    public LineRenderer lr;

    public bool useCatMull = false;

    ///<summary>
    /// 插值点个数
    /// </summary>
    [SerializeField]
    [Header("插值点数量")]
    private int points = 200;

    ///<summary>
    /// 射出去射线的数量
    /// </summary>
    [SerializeField]
    [Header("射线数量")]
    private int castCounts = 20;

    [Header("可视为劲度系数 越大就反弹越大"), SerializeField]
    public float k = 0.045f;

    [Header("阻尼系数  回弹时间，数值越大回弹越短"), SerializeField]
    public float d = 0.16f;

    ///<summary>
    /// 控制射线的图层
    /// </summary>
    [SerializeField]
    private string layerName = "Character", layerName2 = "Character_Box";

    //控制点
    private List<Vector3> controlPoints = new List<Vector3>();

    /// <summary>
    /// Mask that combines both named layers, used by the overlap query.
    /// </summary>
    private int layer;

    /// <summary>
    /// The four points of the segment being sampled. SetPoints fills them right before _CatMullRom
    /// reads them.
    /// </summary>
    private Vector3[] tempControlPoints = new Vector3[4];

    private bool hasInit = false;

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Sized by castCounts. OverlapAreaNonAlloc stops filling at this length, so colliders beyond
    /// it are ignored.
    /// </summary>
    private Collider2D[] hit2Ds;

    private Vector3 downInWorld;

    /// <summary>
    /// 初始化
    /// </summary>
    void Init()
    {
        head0 = head.localPosition + new Vector3(-0.2f, 0f, 0f);

        tail1 = tail.localPosition + new Vector3(0.2f, 0f, 0f);

        resultPoints = new Vector3[points];

        resultPoints[0] = head.localPosition;

        lr.positionCount = points;

        layer = LayerMask.GetMask(layerName) | LayerMask.GetMask(layerName2);

        z = transform.position.z;

        hit2Ds = new Collider2D[castCounts ];

        ps = new Points[points];

        tailDown = tail.localPosition + new Vector3(0f, -5f, 0f);

        //平均横坐标划分，不包括头跟尾
        float pointsDis = (tail.localPosition.x - head.localPosition.x) / points;

        float x0 = head.localPosition.x;

        // Samples are spaced (tail.x - head.x)/points apart, so the last one starts one step short
        // of tail. With head x -5, tail x 5 and 200 points, the step is 0.05 and the last x is
        // 4.95. Their x never changes afterwards; only y moves.
        for (int i = 0; i < points; i++)
        {
            Points p = new Points();
            ps[i] = p;
            // The spring reads only the target's y, so every sample rests at head's height.
            p.SetTarPos(head.localPosition);
            p.currentPos = new Vector3(x0 + i * pointsDis, head.localPosition.y, z);
        }

        downInWorld = transform.TransformVector(Vector3.down);

        hasInit = true;
    }

    void LateUpdate()
    {
        if (!hasInit) return;

        //射线碰撞到的碰撞器的数量
        int hitCount = Physics2D.OverlapAreaNonAlloc(head.position, transform.TransformPoint(tailDown), hit2Ds, layer);

        //将碰撞点设为中间要被插值的控制点
        _HitToSetPoints(hit2Ds, hitCount);

        //测试控制点
        List<Vector3> getPoints = _ModifyControlPoints(testpoints);

        // Moves the phantom points 0.1 beyond each end, away from the nearest control point. With
        // no control points they keep their previous values.
        if (getPoints.Count > 0)
        {
            head0 = head.localPosition + (head.localPosition - getPoints[0]).normalized * 0.1f;
            tail1 = tail.localPosition + (tail.localPosition - getPoints[getPoints.Count - 1]).normalized * 0.1f;
        }

        //插值
        SetPoints(getPoints);

        //更新插值点
        for (int i = 0; i < points; i++)
        {
            // Copied after SetPoints and before the spring step, so the drawn line shows this
            // frame's pressed shape.
            resultPoints[i] = ps[i].currentPos;
        }

        //画线
        lr.SetPositions(resultPoints);

        //更新点的位置
        UpdateCurrentPs();
    }

    /// <summary>
    /// 修改控制点
    /// </summary>
    /// <param name="pointsXY"></param>
    /// <returns></returns>
    List<Vector3> _ModifyControlPoints(List<Vector3> pointsXY)
    {
        // Aliases the caller's list rather than copying it.
        controlPoints = pointsXY;

        //按照X从小到大排序
        controlPoints.Sort((x1, x2) => x1.x.CompareTo(x2.x));

        //没有控制点
        if (controlPoints.Count < 2)
        {
            // With zero or one point the pruning below is skipped, but the step length is still
            // recomputed.
            _SetDis();
            return controlPoints;
        }

        //剔除无效的控制点
        for (int i = 0; i < controlPoints.Count; i++)
        {
            //控制点数-1
            int index = controlPoints.Count - 1;

            v3Temp = controlPoints[i];

            Vector3 s1, s2;
            if (i == 0)
            {
                s1 = v3Temp - head.localPosition;
            }
            else
            {
                s1 = v3Temp - controlPoints[i - 1];
            }

            if (i == index)
            {
                s2 = tail.localPosition - controlPoints[index];
            }
            else
            {
                s2 = controlPoints[i + 1] - v3Temp;
            }

            // A negative z means the path turns clockwise here, so this point sits above the line
            // joining its neighbours. For example s1 (1,1) and s2 (1,-1) give -2. Setting i to -1
            // restarts the scan at 0, because the neighbours have changed. Only a valley-shaped
            // chain survives.
            if (Vector3.Cross(s1, s2).z < 0)
            {
                controlPoints.RemoveAt(i);
                i = -1;
            }
        }

        //x值相近的控制点需要剔除
        if (useCatMull)
        {
            for (int i = 1; i < controlPoints.Count; i++)
            {
                // Drops the later of two points less than 1 apart in x. Setting i to 0 restarts
                // the check at index 1.
                if (controlPoints[i].x - controlPoints[i - 1].x < 1f)
                {
                    controlPoints.RemoveAt(i);
                    i = 0;
                }
            }
        }

        _SetDis();

        return controlPoints;
    }

    /// <summary>
    /// 设匀速距离  个数 = 总路程 / 采样点数量
    /// </summary>
    void _SetDis()
    {
        float disNumerator = 0;

        // Looping up to Count includes the head→first and last→tail legs through _GetPoints'
        // extended indices.
        for (int i = 0; i <= controlPoints.Count; i++)
        {
            disNumerator += Vector3.Distance(_GetPoints(controlPoints, i), _GetPoints(controlPoints, i - 1));
        }

        dis = disNumerator / points;
    }

    /// <summary>
    /// 设插值点的方法
    /// </summary>
    /// <param name="points"></param>
    void SetPoints(List<Vector3> points)
    {
        // Index into ps, counting samples across all segments.
        int x = 0;

        if (points != null && points.Count > 0)
        {
            // There are Count+1 segments; segment i runs from point i-1 to point i.
            for (int i = 0; i <= points.Count; i++)
            {
                if (useCatMull)
                {
                    //设置每四个控制器
                    for (int t = 0; t < 4; t++)
                    {
                        // Catmull-Rom window of points i-2 to i+1. The phantom indices keep it in
                        // range at both ends.
                        tempControlPoints[t] = _GetPoints(points, i + t - 2);
                    }

                    //原点到最大控制点修改点位置，避免产生miter效果
                    if (i != 0 && i != points.Count)
                    {
                        // For inner segments, the outer neighbours are pulled to 1.2 units from
                        // the inner pair while keeping their direction, so far-off points cannot
                        // bend the segment sharply.
                        tempControlPoints[0] = tempControlPoints[1] + (tempControlPoints[0] - tempControlPoints[1]).normalized * 1.2f;
                        tempControlPoints[3] = tempControlPoints[2] + (tempControlPoints[3] - tempControlPoints[2]).normalized * 1.2f;
                    }
                }
                else
                {
                    tempControlPoints[0] = _GetPoints(points, i - 1);
                    tempControlPoints[3] = _GetPoints(points, i);

                    float divide = 1;

                    float cd = Mathf.Abs(tempControlPoints[3].x - tempControlPoints[0].x);

                    // Bezier handles are horizontal, 1 unit long, or 0.2 when the ends are under
                    // 1.5 apart in x. Ends at x 0 and 1 give 0.2.
                    if (cd < 1.5f)
                    {
                        divide = 0.2f;
                    }

                    tempControlPoints[1] = tempControlPoints[0] + Vector3.right * (divide);

                    tempControlPoints[2] = tempControlPoints[3] + Vector3.left * (divide);

                    if (i == 0)
                    {
                        // The first segment's start handle points down by half the height
                        // difference, so the line leaves head descending. The last segment mirrors
                        // this at tail.
                        tempControlPoints[1] = tempControlPoints[0] + Vector3.down * (Mathf.Abs(tempControlPoints[0].y - tempControlPoints[3].y) * 0.5f);
                    }

                    if (i == points.Count)
                    {
                        tempControlPoints[2] = tempControlPoints[3] + Vector3.down * (Mathf.Abs(tempControlPoints[0].y - tempControlPoints[3].y) * 0.5f);
                    }
                }

                //每一个控制点之间的距离
                float segmentDis = Vector3.Distance(_GetPoints(points, i), _GetPoints(points, i - 1));

                // Steps by dis along the straight length of the segment, mapping j to t in 0..1.
                // Only the curve's y is applied; each sample's x stays fixed.
                for (float j = 0; j <= segmentDis; j += dis)
                {
                    float t = (j / segmentDis);

                    ps[x].Move(_CatMullRom(t).y);

                    x++;

                    // Pins the final sample to tail and ends. Samples not reached this frame keep
                    // their current y.
                    if (x == resultPoints.Length - 1)
                    {
                        ps[x].currentPos = tail.localPosition;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 获取losspoints转化的屏幕点位置
    /// </summary>
    /// <param name="vector3s"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    Vector3 _GetPoints(List<Vector3> vector3s, int index)
    {
        //向前扩展两个点
        if (index == -2)
        {
            // Indices -2/-1 and Count/Count+1 extend the list with head0, head, tail and tail1.
            return head0;
        }
        else if (index == -1)
        {
            return head.localPosition;
        }

        //向后扩展两个点
        if (index == vector3s.Count)
        {
            return tail.localPosition;
        }
        else if (index == vector3s.Count + 1)
        {
            return tail1;
        }

        return vector3s[index];
    }

    Vector3 _CatMullRom(float t)
    {
        // Catmull-Rom passes through points 1 and 2 as t goes from 0 to 1. The Bezier branch runs
        // from point 0 to point 3, using 1 and 2 as handles.
        if (useCatMull)
            return (tempControlPoints[0] * (-0.5f * t * t * t + t * t - 0.5f * t)
                + tempControlPoints[1] * (1.5f * t * t * t - 2.5f * t * t + 1.0f)
                + tempControlPoints[2] * (-1.5f * t * t * t + 2.0f * t * t + 0.5f * t)
                + tempControlPoints[3] * (0.5f * t * t * t - 0.5f * t * t));
        else
            return tempControlPoints[0] * Mathf.Pow((1 - t), 3)
                + tempControlPoints[1] * 3 * t * Mathf.Pow((1 - t), 2)
                + tempControlPoints[2] * 3 * (1 - t) * Mathf.Pow(t, 2)
                + tempControlPoints[3] * Mathf.Pow(t, 3);
    }

    /// <summary>
    /// Returns the first drawn point within dis of x in x, falling back to head's position.
    /// </summary>
    Vector3 GetNearPoint(float x)
    {
        foreach (Vector3 point in resultPoints)
        {
            if (Mathf.Abs(point.x - x) < dis)
            {
                return point;
            }
        }

        return head.localPosition;
    }

    /// <summary>
    /// 碰撞到的碰撞区设置为中间采样控制点
    /// </summary>
    /// <param name="colliders"></param>
    /// <param name="counts"></param>
    void _HitToSetPoints(Collider2D[] colliders, int counts)
    {
        testpoints.Clear();

        for (int i = 0; i < counts; i++)
        {
            Collider2D col = colliders[i];
            // Takes the collider's centre x and bottom y, converted into this transform's local
            // space.
            testpoints.Add(
                transform.InverseTransformPoint(new Vector3(col.transform.position.x, col.bounds.min.y, 0))
            );
        }
    }

    /// <summary>
    /// 将dx、cur等参数传入每个插值点的方法
    /// </summary>
    void UpdateCurrentPs()
    {
        foreach (Points p in ps)
        {
            p.UpdatePos(k, d);
        }
    }

    class Points
    {
        //加速度
        public float a;

        //速度
        public float v;

        //坐标
        public Vector3 currentPos;

        //目标坐标
        Vector3 tarPos;

        /// <summary>
        /// 设目标坐标
        /// </summary>
        /// <param name="t"></param>
        public void SetTarPos(Vector3 t)
        {
            tarPos = t;
        }

        /// <summary>
        /// 更新弹簧弹动
        /// </summary>
        /// <param name="k"></param>
        /// <param name="d"></param>
        public void UpdatePos(float k, float d)
        {
            //插值点速度计算
            CalculateVelocity(k, d);

            currentPos.Set(currentPos.x, currentPos.y + v, currentPos.z);
        }

        /// <summary>
        /// SetPoints overwrites y but not v, so a sample held down builds velocity toward
        /// k·depth/d. A depth of 1 with the defaults gives 0.045/0.16 ≈ 0.28 per frame, which is
        /// released upward as the bounce.
        /// </summary>
        void CalculateVelocity(float k, float d)
        {
            //加速度
            a = (tarPos.y - currentPos.y) * k;

            //速度
            v = v + a - d * v;
        }

        /// <summary>
        /// 直接移动到指定点
        /// </summary>
        /// <param name="y"></param>
        public void Move(float y)
        {
            currentPos.Set(currentPos.x, y, currentPos.z);
        }
    }
}

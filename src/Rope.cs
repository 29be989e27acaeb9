/*
 * Rope of child nodes that hangs a doll: AdjustRope, called in Awake, places the nodes in a
 * straight line from this object to the first child of the last node and sets every
 * DistanceJoint2D below to the node spacing. SortRope does the same for editing and also snaps
 * that grandchild onto the last node. Start sizes the LineRenderer and Update then draws a
 * Catmull-Rom curve through the nodes, as in PhysicTranpoline.
 */
using UnityEngine;

/// <summary>
/// 用于人偶待的绳子
/// </summary>
public class Rope : MonoBehaviour
{
    private LineRenderer lr;
    public int insertCounts = 2;
    public float dis = 0.5f;//间距
    private void Awake()
    {
        // Runs before Start, so the joints already have their lengths when physics begins; it does
        // not touch the LineRenderer.
        AdjustRope();
    }
    // Start is called before the first frame update
    void Start()
    {
        lr = GetComponent<LineRenderer>();
        lr.positionCount = transform.childCount + (transform.childCount - 1) * insertCounts;
    }

    /// <summary>
    /// 调整绳子的位子和连接人偶待的绳子长度
    /// </summary>
    public void AdjustRope()
    {
        // Unlike PhysicTranpoline, the spacing follows the full direction to the last node's first
        // child, so the rope may slant; parent at (0, 0), that child at (0, -3) and 4 nodes give
        // dis 1 and nodes at y 0, -1, -2, -3.
        Vector3 totalDis = transform.position - transform.GetChild(transform.childCount - 1).GetChild(0).position;
        dis = totalDis.magnitude / (transform.childCount - 1);
        Vector3 disBw = totalDis / (transform.childCount - 1);
        //时调整每个组成绳子的间距，使得绳子竖着
        for (int i = 0; i < transform.childCount; i++)
        {
            // Moving the last node also carries its child, so the doll ends up offset from its old
            // place by the same amount as the node moved.
            transform.GetChild(i).position = transform.position - disBw * i;
        }
        //调整连接人偶的绳子的长度
        var distances = GetComponentsInChildren<DistanceJoint2D>();
        foreach (var hJ in distances)
        {
            hJ.autoConfigureDistance = false;
            // Turning off autoConfigureDistance keeps Unity from overwriting the distance set
            // here.
            hJ.distance = dis;
        }
        // The last joint returned is set to zero length, keeping its anchors together; with no
        // DistanceJoint2D in the hierarchy this index is -1 and throws.
        distances[distances.Length - 1].distance = 0;
    }
    /// <summary>
    /// 编辑使用，不需要调整绳子下方人偶待物体的坐标位置
    /// </summary>
    public void SortRope()
    {
        Vector3 totalDis = transform.position - transform.GetChild(transform.childCount - 1).GetChild(0).position;
        Vector3 disBw = totalDis / (transform.childCount - 1);
        // As in AdjustRope, each joint gets the spacing between nodes.
        dis = disBw.magnitude;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).position = transform.position - disBw * i;
        }
        // This is the step AdjustRope lacks: the doll's local position is zeroed so it sits
        // exactly on the last node.
        transform.GetChild(transform.childCount - 1).GetChild(0).localPosition = Vector3.zero;


        var distances = GetComponentsInChildren<DistanceJoint2D>();
        foreach (var hJ in distances)
        {
            hJ.autoConfigureDistance = false;
            hJ.distance = dis;
        }
        distances[distances.Length - 1].distance = 0;
    }

    private void OnDrawGizmos()
    {
        for (int i = 0; i < transform.childCount - 1; i++)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(transform.GetChild(i).position, transform.GetChild(i + 1).position);
            Gizmos.DrawCube(transform.GetChild(i).position, Vector3.one * 0.1f);
        }
        Gizmos.DrawCube(transform.GetChild(transform.childCount - 1).position, Vector3.one * 0.1f);
    }
    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < transform.childCount - 1; i++)
        {
            Vector3 p2 = transform.GetChild(i).position;
            Vector3 p3 = transform.GetChild(i + 1).position;
            // Missing outer neighbours are made by reflection, as in PhysicTranpoline, so the
            // curve starts and ends on real nodes.
            Vector3 p1 = i - 1 < 0 ? p2 + (p2 - p3) : transform.GetChild(i - 1).position;
            Vector3 p4 = i + 1 >= transform.childCount - 1 ? p3 + (p3 - p2) : transform.GetChild(i + 2).position;
            for (int j = 0, f = insertCounts + 1; j < f; j++)
            {
                Vector3 point = GetCatMulRomP(p1, p2, p3, p4, j / (float)f);
                int index = i * (insertCounts + 1) + j;
                lr.SetPosition(index, point);
                
            }
        }
        int final = transform.childCount - 1;
        // The last node is written separately because each segment leaves out its t = 1 point.
        lr.SetPosition(final * (insertCounts + 1), transform.GetChild(final).position);
    }
    /// <summary>
    /// 计算插值点
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <param name="p3"></param>
    /// <param name="p4"></param>
    /// <param name="t">时间（0-1）</param>
    /// <returns></returns>
    Vector3 GetCatMulRomP(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, float t)
    {
        // At t 0 this returns p2 and at t 1 it returns p3, so the curve passes through each node.
        Vector3 a = (-p1 + 3.0f * p2 - 3.0f * p3 + p4) * t * t * t;
        Vector3 b = (2.0f * p1 - 5.0f * p2 + 4.0f * p3 - p4) * t * t;
        Vector3 c = (-p1 + p3) * t + 2.0f * p2;
        return 0.5f * (a + b + c);
    }
}

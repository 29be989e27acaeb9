/*
 * Draws a smooth line through this object's child nodes every frame by filling a LineRenderer with
 * Catmull-Rom points, insertCounts extra points between each pair of nodes. Start must size the
 * LineRenderer before Update writes to it, and AdjustRope can restack the nodes straight down from
 * the parent at even spacing. At least one child node is needed, since Update and OnDrawGizmos
 * always read the last child.
 */
using UnityEngine;

/// <summary>
/// 用于受力弹跳的绳子
/// </summary>
public class PhysicTranpoline : MonoBehaviour
{
    private LineRenderer lr;
    public int insertCounts = 2;
    public float dis = 0.5f;//间距
    private void Awake()
    {
    }
    // Start is called before the first frame update
    void Start()
    {
        lr = GetComponent<LineRenderer>();
        // One point per node plus insertCounts points per gap; with 4 nodes and insertCounts 2
        // that is 4 + 3 * 2 = 10 points, indices 0 to 9.
        lr.positionCount = transform.childCount + (transform.childCount - 1) * insertCounts;
    }

    /// <summary>
    /// 调整绳子各节点的位置
    /// </summary>
    public void AdjustRope()
    {
        float totalDis = transform.position.y - transform.GetChild(transform.childCount - 1).position.y;
        // Spacing uses only the vertical drop to the last node: parent at y 0, last node at y -3
        // and 4 nodes give dis 1, so nodes move to y 0, -1, -2, -3 directly under the parent; with
        // one node this divides by zero.
        dis = totalDis / (transform.childCount - 1);
        //时调整每个组成绳子的间距，使得绳子竖着
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).position = transform.position - new Vector3(0, dis * i, 0);
        }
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
            // The first and last segments have no outer neighbour, so one is made by reflecting
            // the far node through the near one, which keeps the curve ending at the real nodes.
            Vector3 p1 = i - 1 < 0 ? p2 + (p2 - p3) : transform.GetChild(i - 1).position;
            Vector3 p4 = i + 1 >= transform.childCount - 1 ? p3 + (p3 - p2) : transform.GetChild(i + 2).position;
            for (int j = 0, f = insertCounts + 1; j < f; j++)
            {
                // t runs from 0 up to but not including 1, so each segment writes its start node
                // and the inner points; its end is written by the next segment.
                Vector3 point = GetCatMulRomP(p1, p2, p3, p4, j/ (float)f);
                int index = i * (insertCounts + 1) + j;
                lr.SetPosition(index, point);
            }
        }
        int final = transform.childCount - 1;
        // The last node is never a segment start, so it is written here into the final index, e.g.
        // 3 * 3 = 9 for 4 nodes and insertCounts 2.
        lr.SetPosition(final*(insertCounts+1), transform.GetChild(final).position);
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
        // Uniform Catmull-Rom: at t 0 the sum is 2 * p2 so the result is p2, and at t 1 the terms
        // cancel to p3, so the curve passes through every node.
        Vector3 a = (-p1 + 3.0f * p2 - 3.0f * p3 + p4) * t * t * t;
        Vector3 b = (2.0f * p1 - 5.0f * p2 + 4.0f * p3 - p4) * t * t;
        Vector3 c = (-p1 + p3) * t + 2.0f * p2;
        return 0.5f * (a + b + c);
    }
}

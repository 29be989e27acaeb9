using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While the mouse is held, draws a line with a matching edge collider. The first point that lies
/// left or right of the stroke's start sets the effector's direction.
/// </summary>
public class TestDemoDraw : MonoBehaviour
{
    //线
    public LineRenderer lr;
    public EdgeCollider2D edgeCollider;
    public SurfaceEffector2D surface;
    public Camera cam;

    //是否绘制
    private bool draw = false;
    private bool setDir = false;

    //绘制的点
    private List<Vector3> drawPoints = new List<Vector3>();

    //碰撞检测的点
    private List<Vector2> colliderPoints = new List<Vector2>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        // Pressing starts a new stroke and releasing ends it. A point is added every frame while
        // drawing, even when the mouse has not moved.
        if (Input.GetMouseButtonDown(0))
        {
            StartDraw();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            StopDraw();
        }
        if (draw)
        {
            Draw();
        }

    }

    /// <summary>
    /// 开始绘制
    /// </summary>
    void StartDraw()
    {

        draw = true;
        drawPoints.Clear();
        colliderPoints.Clear();
        setDir = false;
    }

    /// <summary>
    /// 停止绘制
    /// </summary>
    void StopDraw()
    {
        draw = false;
    }

    /// <summary>
    /// 绘制
    /// </summary>
    public void Draw()
    {
        // Converting to Vector2 drops z, so line points and collider points stay the same.
        Vector2 p = cam.ScreenToWorldPoint(Input.mousePosition);

        drawPoints.Add(p);
        colliderPoints.Add(p);

        lr.positionCount = drawPoints.Count;
        Vector3[] positions = drawPoints.ToArray();
        lr.SetPositions(positions);
        // The full point array is copied every frame, so the cost grows with stroke length.
        edgeCollider.points = colliderPoints.ToArray();
        //确定面向 xy
        if (!setDir && drawPoints[0].x != p.x)
        {
            setDir = true;
            if (drawPoints[0].x > p.x)
            {
                surface.speed = -1 * Mathf.Abs(surface.speed);
            }
            else
            {
                surface.speed = Mathf.Abs(surface.speed);
            }

        }

    }

    void SetCollider()
    {

    }
}

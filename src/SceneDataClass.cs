/*
 * Data classes that copy an item's state out of a GameObject with SetItemsDataFromGameObject and
 * write it back with SetGameObjectWithItemsData, each calling the base class first for the shared
 * fields. Composite items read their parts from fixed child indices and nest a child's data
 * object, so the prefab's child order must stay the same on both sides. TerrainMeshData turns a
 * Mesh into Vec2 lists and back, Trasnform_PSRData holds one transform's position, scale and
 * rotation, and SceneData with FirstShowCamData holds level-wide settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 地面2
/// </summary>
public class Ground2Data : GroundData
{
    public Trasnform_PSRData left;//左
    public Trasnform_PSRData top;//上
    public Trasnform_PSRData right;//右
    public Ground2Data() : base()
    {
    }
    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        // Child order is fixed: 0 is left, 1 is top, 2 is right, and SetGameObjectWithItemsData
        // reads the same indices.
        Transform leftTr = o.transform.GetChild(0);
        Transform topTr = o.transform.GetChild(1);
        Transform rightTr = o.transform.GetChild(2);
        left = new Trasnform_PSRData(leftTr);
        right = new Trasnform_PSRData(rightTr);
        top = new Trasnform_PSRData(topTr);
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        Transform leftTr = o.transform.GetChild(0);
        Transform topTr = o.transform.GetChild(1);
        Transform rightTr = o.transform.GetChild(2);
        left.SetTrByData(leftTr);
        top.SetTrByData(topTr);
        right.SetTrByData(rightTr);
    }
}

/// <summary>
/// 地面形状数据
/// </summary>
[System.Serializable]
public class TerrainMeshData
{
    public List<Vec2> vertices;
    /// <summary>
    /// One index list per submesh, indexed by submesh number, so a mesh with several materials
    /// keeps its split.
    /// </summary>
    public List<int>[] triangles;
    public List<Vec2> uvs;
    public TerrainMeshData()
    {

    }

    /// <summary>
    /// 从现有Mesh中提取数据
    /// </summary>
    /// <param name="m"></param>
    public TerrainMeshData(Mesh m)
    {
        List<Vector3> vlist = new List<Vector3>();
        m.GetVertices(vlist);
        vertices = Vec2.FromArray(vlist);
        triangles = new List<int>[m.subMeshCount];
        for (int t = 0; t < triangles.Length; t++)
        {
            // GetTriangles returns an array copy that the list then wraps for serialization.
            triangles[t] = new List<int>(m.GetTriangles(t));
        }
        List<Vector2> uvList = new List<Vector2>();
        m.GetUVs(0, uvList);
        uvs = Vec2.FromArray(uvList);
    }

    /// <summary>
    /// 创建mesh
    /// </summary>
    /// <returns></returns>
    public Mesh CreateMesh()
    {
        Mesh result = new Mesh();
        result.SetVertices(Vec2.ToVector3Array(vertices));
        // The submesh count is set before the loop because SetTriangles rejects a submesh index
        // past the current count.
        result.subMeshCount = triangles.Length;
        for (int t = 0; t < result.subMeshCount; t++)
        {
            result.SetTriangles(triangles[t], t);
        }
        result.SetUVs(0, Vec2.ToVector2Array(uvs));
        return result;
    }

    /// <summary>
    /// 将数据写入已有mesh
    /// </summary>
    /// <param name="m"></param>
    public void SetMesh(Mesh m)
    {
        // Writes vertices before triangles so the indices refer to vertices that already exist in
        // the mesh.
        m.SetVertices(Vec2.ToVector3Array(vertices));
        m.subMeshCount = triangles.Length;
        for (int t = 0; t < m.subMeshCount; t++)
        {
            m.SetTriangles(triangles[t], t);
        }
        m.SetUVs(0, Vec2.ToVector2Array(uvs));
    }
}

public class FanSwitchData : ItemsData
{
    public float force;
    public FanData fanData;
    public FanSwitchData()
    {

    }
    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        // Child 0 of a switch fan is the fan itself; its data is read as a plain Fan.
        Transform fanO = o.transform.GetChild(0);
        fanData = new FanData();
        fanData.SetItemsDataFromGameObject(fanO.gameObject, ItemsTpye.Fan);
        force = o.GetComponent<SwitchFan>().force;
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        // The switch's force is copied into the nested fan data first, so the fan child is written
        // with the switch's force rather than the value read from it.
        fanData.force = force;
        base.SetGameObjectWithItemsData(o);
        Transform fanO = o.transform.GetChild(0);
        fanData.SetGameObjectWithItemsData(fanO.gameObject);
        o.GetComponent<SwitchFan>().force = force;
    }
}

public class SwitchVortexData : ItemsData
{
    public VortexData vortexData;
    public SwitchVortexData()
    {

    }
    public override void SetItemsDataFromGameObject(GameObject o, ItemsTpye t)
    {
        base.SetItemsDataFromGameObject(o, t);
        vortexData = new VortexData();
        // Child 0 is read as a Vortex item, and the write-back uses that same child.
        vortexData.SetItemsDataFromGameObject(o.transform.GetChild(0).gameObject, ItemsTpye.Vortex);
    }

    public override void SetGameObjectWithItemsData(GameObject o)
    {
        base.SetGameObjectWithItemsData(o);
        vortexData.SetGameObjectWithItemsData(o.transform.GetChild(0).gameObject);
    }
}

/// <summary>
/// 场景数据
/// </summary>
public class SceneData : ItemsData
{
    /// <summary>
    /// Level-wide values stored with the items; w, h, x and y give the map area and steps the grid
    /// step.
    /// </summary>
    public float size;
    //地图范围
    public float w;
    public float h;
    public float x;
    public float y;
    //网格步长
    public int steps;
    //镜头执行
    public List<FirstShowCamData> fsCamDatas = new List<FirstShowCamData>();
    //评分
    public float oneStar = 30f;
    public float twoStar = 60f;
    public float threeStar = 90f;
}
/// <summary>
/// One step of the opening camera sequence: a size and world position, with a move time and a time
/// to stay there.
/// </summary>
public class FirstShowCamData
{
    public float firstShowCamSize;
    public float moveTime;
    public float stayTime;
    public Vec3 firstShowCamWorldPos;
    
}
public class Trasnform_PSRData
{
    public Vec3 localPos;
    public Vec3 scale;
    public Vec3 rotation;
    /// <summary>
    /// Position and scale are local but rotation is world, and SetTrByData writes the same spaces
    /// back, so a round trip matches only when the parent's rotation is unchanged.
    /// </summary>
    public Trasnform_PSRData(Transform t)
    {
        localPos = new Vec3(t.localPosition);
        scale = new Vec3(t.localScale);
        rotation = new Vec3(t.eulerAngles);
    }

    public Trasnform_PSRData()
    {

    }

    public void SetTrByData(Transform tar)
    {
        tar.localPosition = Vec3.ToVector3(localPos);
        tar.localScale = Vec3.ToVector3(scale);
        tar.eulerAngles = Vec3.ToVector3(rotation);
    }
}

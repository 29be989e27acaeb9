// Test helper: the level editing scene, built as the host would load it (the scene itself is an engine
// file and is not written), and the level designer's hand work in it: dropping prefabs under "Items",
// placing intro cameras, and the terrain outline that Ferr2D's editor side would build.
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

public static class EditorScene
{
    public const int Index = 2;

    public static void Register() => Host.RegisterScene(Index, "LevelEdit", Build);

    public static void Build()
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<ProCamera2DCameraWindow>();
        cam.AddComponent<CameraSizeShow>();
        new GameObject("Items");
        new GameObject("FsCamsRoot");
        var ui = new GameObject("CurLevelUI");
        ui.AddComponent<LevelEditIndexDes>().tm = ui.AddComponent<TextMesh>();
    }

    public static Transform Items => GameObject.Find("Items").transform;

    /// <summary>Drops a prefab from Resources/Prefabs under "Items", as dragging it into the scene does.</summary>
    public static GameObject Spawn(string prefab, float x, float y)
    {
        var go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/" + prefab), Items, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static Camera IntroCam(float x, float y, float size, float moveTime, float stayTime)
    {
        var go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/FirstShowCam"), GameObject.Find("FsCamsRoot").transform, false);
        go.transform.position = new Vector3(x, y, -10);
        var time = go.GetComponent<FirstShowCamTime>();
        time.moveTime = moveTime;
        time.stayTime = stayTime;
        var cam = go.GetComponent<Camera>();
        cam.orthographicSize = size;
        return cam;
    }

    /// <summary>Lays a terrain along an outline: path points, collider path and a fan-triangulated mesh.</summary>
    public static void Terrain(GameObject ground, params Vector2[] outline)
    {
        var path = ground.GetComponent<Ferr2DT_PathTerrain>();
        path.PathData.Clear();
        foreach (var p in outline) path.AddPoint(p);
        ground.GetComponent<PolygonCollider2D>().SetPath(0, outline);
        var mesh = new Mesh();
        mesh.SetVertices(outline.Select(p => (Vector3)p).ToList());
        mesh.SetTriangles(Enumerable.Range(1, outline.Length - 2).SelectMany(i => new[] { 0, i, i + 1 }).ToList(), 0);
        mesh.SetUVs(0, outline.Select(p => p / 4f).ToList());
        ground.GetComponent<MeshFilter>().sharedMesh = mesh;
    }

    /// <summary>Draws the scene view's gizmos: OnDrawGizmos on every active object.</summary>
    public static void DrawGizmos()
    {
        foreach (var go in Object.FindObjectsOfType<GameObject>())
            Host.SendMessage(go, "OnDrawGizmos");
    }
}

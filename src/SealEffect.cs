/*
 * Moves each vertex of the attached UI graphic onto the local position of the matching Transform
 * in pos, so the drawn shape follows those transforms. Update marks the vertices dirty every frame
 * while the effect is active. That makes ModifyMesh run again and pick up transforms that have
 * moved.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SealEffect : BaseMeshEffect
{
    public List<Transform> pos;
    public Vector2 EffectDistance;
  
    public void Update()
    {
        if (!IsActive())
        {
            return;
        }
        // Forces a mesh rebuild each frame, since moving a Transform in pos does not dirty the
        // graphic by itself.
        graphic.SetVerticesDirty();
    }
 
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {
            return;
        }
        adJustVert(vh);
    }

    private void addShadow(VertexHelper vh)
    {
        var output = new List<UIVertex>();
        vh.GetUIVertexStream(output);

        ApplyShadowZeroAlloc(output, Color.white, 0, output.Count, EffectDistance.x, EffectDistance.y);
        vh.Clear();
        vh.AddUIVertexTriangleStream(output);

    }

    private void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
    {
        var neededCpacity = verts.Count + end - start;
        if (verts.Capacity < neededCpacity)
            verts.Capacity = neededCpacity;

        for (int i = start; i < end; ++i)
        {
            var v = verts[i];
            verts.Add(v);

            var v2 = v.position;
            v2.x += x;
            v2.y += y;
            v.position = v2;
            v.color = color;
            verts[i] = v;
        }
    }
    UIVertex vt;
    private void adJustVert(VertexHelper vh)
    {
        // With no transforms given, the mesh is left as the graphic built it.
        if (pos == null || pos.Count == 0)
        {
            return;
        }
        vt = new UIVertex();
        for (int i = 0; i < vh.currentVertCount; i++)
        {
            vh.PopulateUIVertex(ref vt, i);
            // Vertex i takes pos[i]. pos needs an entry for every vertex, four for a simple Image,
            // in the mesh's vertex order. localPosition is relative to each transform's parent, so
            // it matches vertex space when that parent is the graphic.
            vt.position = pos[i].localPosition;
            vh.SetUIVertex(vt, i);
        }
    }

    private void adJustUV(VertexHelper vh)
    {
        vt = new UIVertex();
        for (int i = 0; i < vh.currentVertCount; i++)
        {
            vh.PopulateUIVertex(ref vt, i);
            vt.uv0.y *= 1.5f;
            vh.SetUIVertex(vt, i);
        }
    }
}

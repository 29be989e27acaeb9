// Stand-in for Unity's uGUI (UnityEngine.UI, plus Canvas, CanvasGroup, UIVertex): the components hold
// their values; Button.onClick fires when tapped (Host.Tap); ScrollRect's normalized positions move
// its content's anchoredPosition; VertexHelper is a plain list of vertices and indices. No rendering,
// no canvas rebuild or layout pass, no graphic raycasting, no navigation.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1 }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public bool overrideSorting;
        public RenderMode renderMode;
        public Camera worldCamera;

        public bool isRootCanvas => ParentCanvas(transform.parent) == null;

        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var c = ParentCanvas(transform.parent); c != null; c = ParentCanvas(c.transform.parent)) root = c;
                return root;
            }
        }

        static Canvas ParentCanvas(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null) return c;
            }
            return null;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0;
        public Vector4 uv1;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero, normal = new Vector3(0f, 0f, -1f), tangent = new Vector4(1f, 0f, 0f, -1f),
            color = new Color32(255, 255, 255, 255), uv0 = Vector4.zero, uv1 = Vector4.zero,
        };
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public float matchWidthOrHeight;
    }

    public class GraphicRaycaster : UIBehaviour
    {
        public enum BlockingObjects { None = 0 }
        public bool ignoreReversedGraphics = true;
        public BlockingObjects blockingObjects = BlockingObjects.None;
    }

    public abstract class Graphic : UIBehaviour
    {
        protected Color m_Color = Color.white;
        protected Material m_Material;
        [NonSerialized] bool m_VerticesDirty, m_MaterialDirty;

        public virtual Color color { get => m_Color; set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual Material material { get => m_Material; set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); } }

        // Unity's graphics live on a RectTransform; one is added on first use if the object has none.
        public RectTransform rectTransform
        {
            get
            {
                var rt = transform as RectTransform;
                if (rt == null) rt = GetComponent<RectTransform>();
                return rt != null ? rt : gameObject.AddComponent<RectTransform>();
            }
        }

        /// <summary>
        /// In Unity this also queues the graphic for a canvas rebuild. This stub only sets a
        /// private flag that nothing here reads, so no mesh is ever rebuilt.
        /// </summary>
        public virtual void SetVerticesDirty() { m_VerticesDirty = true; }
        public virtual void SetMaterialDirty() { m_MaterialDirty = true; }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        public float fillAmount { get => m_FillAmount; set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
    }

    public class RawImage : MaskableGraphic
    {
        Texture m_Texture;
        public Texture texture { get => m_Texture; set { m_Texture = value; SetMaterialDirty(); } }
    }

    public class Text : MaskableGraphic
    {
        protected string m_Text = "";

        public virtual string text { get => m_Text; set { m_Text = value ?? ""; SetVerticesDirty(); } }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        // Interactable unless this flag or an enabled CanvasGroup on this object or a parent says no.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Unity stops this walk at a CanvasGroup whose ignoreParentGroups is set. This stub's
            // CanvasGroup has no such field, so every enabled group up to the root can veto.
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Unity also requires a navigation mode other than None here and updates the selection
            // transition. This stub only makes the object the selected one.
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool vertical = true;
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }

        RectTransform viewRect => viewport != null ? viewport : transform as RectTransform;

        // The content's bounds in the view's space against the view's rect, as Unity measures them.
        bool Measure(int axis, out float min, out float hidden)
        {
            min = hidden = 0f;
            var view = viewRect;
            if (content == null || view == null) return false;
            Rect vr = view.rect, cr = content.rect;
            Vector3 a = view.InverseTransformPoint(content.TransformPoint(new Vector3(cr.xMin, cr.yMin)));
            Vector3 b = view.InverseTransformPoint(content.TransformPoint(new Vector3(cr.xMax, cr.yMax)));
            float cMin = Mathf.Min(a[axis], b[axis]), cMax = Mathf.Max(a[axis], b[axis]);
            float vMin = axis == 0 ? vr.xMin : vr.yMin, vSize = axis == 0 ? vr.width : vr.height;
            min = cMin - vMin;
            hidden = (cMax - cMin) - vSize;
            return true;
        }

        float GetNormalized(int axis)
        {
            if (!Measure(axis, out float min, out float hidden)) return 0f;
            if (hidden <= 0f) return min < 0f ? 1f : 0f;
            return (0f - min) / hidden;
        }

        void SetNormalized(float value, int axis)
        {
            if (!Measure(axis, out float min, out float hidden)) return;
            float delta = -value * hidden - min;
            if (!(Mathf.Abs(delta) > 0.01f)) return; // as Unity: a NaN position moves nothing
            var p = content.anchoredPosition;
            p[axis] += delta;
            content.anchoredPosition = p;
            // Unity raises onValueChanged from the scroll rect's LateUpdate, once the bounds have
            // moved. This stub raises it at once, inside the setter, before the call returns.
            m_OnValueChanged.Invoke(normalizedPosition);
        }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedRowCount = 2 }
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing = Vector2.zero;
        public Constraint constraint;
        public int constraintCount = 2;
    }

    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        protected Graphic graphic => GetComponent<Graphic>();

        protected override void OnEnable() { var g = graphic; if (g != null) g.SetVerticesDirty(); }
        protected override void OnDisable() { var g = graphic; if (g != null) g.SetVerticesDirty(); }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public int currentVertCount => m_Verts.Count;

        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
        public void Dispose() { Clear(); }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_Verts[i] = vertex; }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0)
        {
            var v = UIVertex.simpleVert;
            v.position = position; v.color = color; v.uv0 = uv0;
            m_Verts.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }

        // One vertex per index: three per triangle.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null) return;
            stream.Clear();
            foreach (var i in m_Indices) stream.Add(m_Verts[i]);
        }

        // Each group of three vertices becomes a triangle.
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int start = m_Verts.Count;
            m_Verts.AddRange(verts);
            for (int i = 0; i + 2 < verts.Count; i += 3) AddTriangle(start + i, start + i + 1, start + i + 2);
        }
    }
}

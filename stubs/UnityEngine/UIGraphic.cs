// Part of the plain Unity stand-in: Canvas and the UI graphics (Graphic, Text, Image, mesh effects).
// There is no renderer: a dirty Graphic rebuilds its mesh when renderedVertices (host-only) is read.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();

        public int currentVertCount { get { return m_Verts.Count; } }
        public void Clear() { m_Verts.Clear(); }
        public void AddVert(UIVertex v) { m_Verts.Add(v); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_Verts[i] = vertex; }
        internal UIVertex[] ToArray() { return m_Verts.ToArray(); }
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        bool m_VertsDirty = true;
        UIVertex[] m_Rendered;

        public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
        /// <summary>
        /// Only stores the material. Unity's Graphic also marks its material dirty for the next
        /// canvas rebuild.
        /// </summary>
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        public virtual void SetVerticesDirty() { m_VertsDirty = true; }

        protected override void OnEnable() { SetVerticesDirty(); }

        /// <summary>Host-only: the mesh after every mesh effect of the object, rebuilt if dirty.</summary>
        public UIVertex[] renderedVertices
        {
            get
            {
                if (m_VertsDirty || m_Rendered == null)
                {
                    m_VertsDirty = false;
                    var vh = new VertexHelper();
                    OnPopulateMesh(vh);
                    foreach (var effect in GetComponents<BaseMeshEffect>())
                        effect.ModifyMesh(vh);
                    m_Rendered = vh.ToArray();
                }
                return m_Rendered;
            }
        }

        /// <summary>One unit quad in the colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            // The quad is always unit-sized at the origin. Unity's Graphic builds it from the
            // RectTransform's pixel-adjusted rect, so size and pivot never reach the vertices
            // here.
            vh.Clear();
            AddQuad(vh, 0);
        }

        /// <summary>Top-left, top-right, bottom-right, bottom-left, as Unity's glyph quads come.</summary>
        internal void AddQuad(VertexHelper vh, float x)
        {
            Color32 c = color;
            vh.AddVert(new UIVertex { position = new Vector3(x, 1, 0), color = c });
            vh.AddVert(new UIVertex { position = new Vector3(x + 1, 1, 0), color = c });
            vh.AddVert(new UIVertex { position = new Vector3(x + 1, 0, 0), color = c });
            vh.AddVert(new UIVertex { position = new Vector3(x, 0, 0), color = c });
        }
    }

    /// <summary>
    /// Empty here. Unity's MaskableGraphic adds stencil masking and RectMask2D clipping, none of
    /// which applies in this stub.
    /// </summary>
    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value)
                    return;
                m_Text = value;
                SetVerticesDirty();
            }
        }

        public Font font { get { return m_Font; } set { m_Font = value; SetVerticesDirty(); } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetVerticesDirty(); } }

        /// <summary>One quad per visible character.</summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            for (int i = 0; i < m_Text.Length; i++)
                if (!char.IsWhiteSpace(m_Text[i]))
                    AddQuad(vh, i);
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetVerticesDirty(); } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic { get { return GetComponent<Graphic>(); } }

        protected override void OnEnable() { if (graphic != null) graphic.SetVerticesDirty(); }
        protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}

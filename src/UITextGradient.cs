/*
 * Tints UI text with a two-colour gradient whose direction is set by m_angle. Each vertex colour
 * is multiplied by a blend of m_color1 and m_color2.
 */
using Bramevex.Enums;
using Bramevex.Management.Game;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Text Gradient")]
public class UITextGradient : BaseMeshEffect
{

    [Range(-180f, 180f)]
    public float m_angle;
    public Color m_color1 = Color.white;
    public Color m_color2 = Color.white;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (this.enabled)
        {
            Rect rect = this.graphic.rectTransform.rect;
            var dir = UIGradientUtils.RotationDir(this.m_angle);
            var localPositionMatrix = UIGradientUtils.LocalPositionMatrix(new Rect(0, 0, 1, 1), dir);
            UIVertex vertex = default(UIVertex);
            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vertex, i);
                // Vertices are taken four to a quad, so each glyph gets its own corner-to-corner
                // gradient rather than one across the whole text.
                var pos = UIGradientUtils.VerticePositions[i % 4];
                var localPos = localPositionMatrix * pos;
                // A y of 1 gives m_color1 and 0 gives m_color2; the blend multiplies the existing
                // colour, so white for both leaves the text unchanged.
                vertex.color = (Color32)((Color)vertex.color * UnityEngine.Color.Lerp(m_color2, m_color1, localPos.y));
                vh.SetUIVertex(vertex, i);
            }
        }
    }
}

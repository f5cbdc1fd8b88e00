// Stand-in for the UIGradient asset's UIGradientUtils: the direction and matrix maths that
// UITextGradient uses.
using UnityEngine;

public static class UIGradientUtils
{
    /// <summary>An affine map of the plane: (m00 x + m01 y + m02, m10 x + m11 y + m12).</summary>
    public struct Matrix2x3
    {
        public float m00, m01, m02, m10, m11, m12;

        public static Vector2 operator *(Matrix2x3 m, Vector2 v)
        {
            return new Vector2(m.m00 * v.x + m.m01 * v.y + m.m02, m.m10 * v.x + m.m11 * v.y + m.m12);
        }
    }

    /// <summary>The corners of a glyph quad in the order its vertices come: TL, TR, BR, BL.</summary>
    public static readonly Vector2[] VerticePositions = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };

    /// <summary>The unit vector at angle degrees counter-clockwise from +x (90 points up).</summary>
    public static Vector2 RotationDir(float angle)
    {
        float rad = angle * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
    }

    /// <summary>Maps a point of rect to y = its place along dir (0 at the rect's back edge, 1 at its
    /// front edge: with dir up, bottom 0 and top 1) and x = its place across dir, also 0 to 1.</summary>
    public static Matrix2x3 LocalPositionMatrix(Rect rect, Vector2 dir)
    {
        var across = new Vector2(-dir.y, dir.x);
        Vector2 c = rect.center;
        float alongSize = Mathf.Abs(dir.x) * rect.width + Mathf.Abs(dir.y) * rect.height;
        float acrossSize = Mathf.Abs(across.x) * rect.width + Mathf.Abs(across.y) * rect.height;
        var m = new Matrix2x3();
        m.m00 = across.x / acrossSize;
        m.m01 = across.y / acrossSize;
        m.m02 = 0.5f - (c.x * across.x + c.y * across.y) / acrossSize;
        m.m10 = dir.x / alongSize;
        m.m11 = dir.y / alongSize;
        m.m12 = 0.5f - (c.x * dir.x + c.y * dir.y) / alongSize;
        return m;
    }
}

// Stand-in for the TextJuicer asset (BrunoMikoski.TextJuicer): JuicedText keeps the progress it is
// given and shows it on the Text of its object: glyphs past the progress are transparent.
using UnityEngine;
using UnityEngine.UI;

namespace BrunoMikoski.TextJuicer
{
    public class JuicedText : BaseMeshEffect
    {
        /// <summary>The last progress set, 0 to 1.</summary>
        public float Progress { get; private set; }

        public void SetProgress(float progress)
        {
            Progress = Mathf.Clamp01(progress);
            if (graphic != null)
                graphic.SetVerticesDirty();
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!enabled)
                return;
            int glyphs = vh.currentVertCount / 4;
            var vertex = default(UIVertex);
            for (int i = 0; i < vh.currentVertCount; i++)
            {
                if (i / 4 < Mathf.RoundToInt(Progress * glyphs))
                    continue;
                vh.PopulateUIVertex(ref vertex, i);
                vertex.color.a = 0;
                vh.SetUIVertex(vertex, i);
            }
        }
    }
}

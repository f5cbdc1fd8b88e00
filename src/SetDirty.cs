/*
 * Marks the assigned Graphic's vertices dirty every frame, so its mesh is rebuilt each frame.
 * Reset picks up the Graphic on the same object.
 */
using UnityEngine;

public class SetDirty : MonoBehaviour
{
    public UnityEngine.UI.Graphic m_graphic;
    private void Reset()
    {
        m_graphic = GetComponent<UnityEngine.UI.Graphic>();
    }

    void Update()
    {
        m_graphic.SetVerticesDirty();
    }
}

/*
 * Animates a transform's scale when its object is enabled: IN grows it from 0.9 to full size, OUT
 * shrinks it the other way, and useCustom swaps in from and to. Scale runs the coroutine on the
 * given MonoBehaviour, so the animation stops if that object is disabled.
 */
using System.Collections;
using UnityEngine;

public class UIScale : MonoBehaviour
{
    [Range(0f, 5f)]
    public float delay;

    public ScaleOn scaleOn;

    public bool useCustom = false;
    public float scaleTime = 0.5f;
    public static Vector3 NINE_EIGHT => new Vector3(0.9f, 0.9f, 1f);
    public Vector3 from = NINE_EIGHT;
    public Vector3 to = Vector3.one;

    private void OnEnable()
    {
        switch (this.scaleOn)
        {
            case ScaleOn.IN:
                if (!this.useCustom)
                {
                    Scale(this, UIScale.NINE_EIGHT, Vector3.one, this.scaleTime, this.delay);
                }
                else {
                    Scale(this, from, to, this.scaleTime, this.delay);
                }
                break;
            case ScaleOn.OUT:
                if (!this.useCustom)
                {
                    Scale(this, Vector3.one, UIScale.NINE_EIGHT, this.scaleTime, this.delay);
                }
                else {
                    Scale(this, to, from, this.scaleTime, this.delay);
                }
                break;
        }
    }
    /// <summary>
    /// CUSTOM has no case in OnEnable, so enabling with it starts no animation.
    /// </summary>
    public enum ScaleOn { IN, OUT, CUSTOM }

    internal void ScaleOut(float time = 0.2f)
    {
        Scale(this, this.transform.localScale, UIScale.NINE_EIGHT, time);
    }

    public static void Scale(MonoBehaviour t, Vector3 from, Vector3 to, float time, float delay = 0f)
    {
        t.StartCoroutine(IScaleFromTo(t.transform, from, to, time, delay));
    }

    static IEnumerator IScaleFromTo(Transform t, Vector3 from, Vector3 to, float time, float delay = 0f)
    {
        Vector3 spos = from;
        // The start scale is applied before the delay, so the object waits at that scale rather
        // than at its old size.
        t.localScale = spos;
        yield return new WaitForSeconds(delay);
        float elapsedTime = 0f;
        while (elapsedTime < time)
        {
            elapsedTime += Time.deltaTime;
            // Lerping from the last result with a growing fraction eases out: from 0.9 to 1 over
            // 0.5 s at 0.1 s frames, the scale goes to 0.92, then 0.952.
            spos = Vector3.Lerp(spos, to, (elapsedTime / time));
            t.localScale = spos;
            yield return new WaitForEndOfFrame();
        }
        // Snaps to the exact target, since the last frame may stop short; with a time of 0 the
        // loop is skipped and only this line runs.
        t.localScale = to;
    }
}

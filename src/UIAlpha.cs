/*
 * Fades an Image's alpha in, from 0 to targetAlpha/255 over time seconds, each time the object is
 * enabled. The static Fade runs the same tween on the Image of any MonoBehaviour.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIAlpha : MonoBehaviour
{
    [Range(0, 255)]
    public float targetAlpha = 197f;
    public float time = 0.2f;
    private void OnEnable()
    {
        // targetAlpha uses a 0–255 scale, so the default 197 ends at about 0.77.
        Fade(this,0, targetAlpha/255, time);
        
    }

    public static void Fade(MonoBehaviour t, float from, float to, float time)
    {
        t.StartCoroutine(IFadeFromTo(t.GetComponent<Image>(), from, to, time));
    }

    static IEnumerator IFadeFromTo(Image t,float from, float to, float time)
    {
        Color A = t.color;
        Color B = t.color;

        A.a = from;
        B.a = to;
        // Starts from the current RGB with only the alpha replaced, so the colour stays the same.
        t.color = A;

        float elapsedTime = 0.0f;
        while (elapsedTime < time)
        {
            // Time is added before the lerp, so the first frame is already past the start value.
            elapsedTime += Time.deltaTime;
            t.color = Color.Lerp(A, B, (elapsedTime / time));
            yield return new WaitForEndOfFrame();
        }
        // Sets the exact target after the loop's last partial step.
        t.color = B;
    }
}

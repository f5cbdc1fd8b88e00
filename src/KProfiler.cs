using UnityEngine;
using UnityEngine.UI;

using Bramevex.Management.Net;

public class KProfiler : MonoBehaviour
{
    private float deltaTime;
    private float t;

    public float refreshRate = 1.0f;

    public Text fps;    // fps
    public Text ping;   // ping

	private WSManager ws;

	void Update()
    {
        // t uses scaled time, so the label does not refresh while timeScale is 0.
        t += Time.deltaTime;
        // Moving average: each frame closes 10% of the gap, e.g. average 0.020 and frame 0.030
        // give 0.021.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;

        OnCheckFPS();
    }

    void OnCheckFPS()
    {
        float msec = deltaTime * 1000.0f;
        float fpsT = 1.0f / deltaTime;

        if (t >= refreshRate)
        {
            // "0." rounds to whole frames, e.g. 59.6 shows as "60 fps".
            string text = string.Format("{0:0.} fps", fpsT);
            fps.text = text;
            t = 0;
        }
    }
}

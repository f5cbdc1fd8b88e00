using UnityEngine;
using UnityEngine.UI;

using Bramevex.Management.Net;

public class KProfiler : MonoBehaviour
{
    private float deltaTime;
    private float sinceRefresh;

    public float refreshRate = 1.0f;

    public Text fps;    // fps
    public Text ping;   // ping

	private WSManager ws;

	void Update()
    {
        // sinceRefresh uses scaled time, so the label does not refresh while timeScale is 0.
        sinceRefresh += Time.deltaTime;
        // Moving average: each frame closes 10% of the gap, e.g. average 0.020 and frame 0.030
        // give 0.021.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;

        OnCheckFPS();
    }

    void OnCheckFPS()
    {
        float fpsT = 1.0f / deltaTime;

        if (sinceRefresh >= refreshRate)
        {
            // "0." rounds to whole frames, e.g. 59.6 shows as "60 fps".
            fps.text = string.Format("{0:0.} fps", fpsT);
            sinceRefresh = 0;
        }
    }
}

using UnityEngine;

public class Rotate : MonoBehaviour
{
    public int rotationsPerMinute = 60;

    // Update is called once per frame
    void Update()
    {
        // 6 = 360 degrees / 60 seconds, so 60 rpm gives 360 degrees per second about the local z
        // axis.
        transform.Rotate(0, 0, 6f * rotationsPerMinute * Time.deltaTime);
    }
}

/*
 * Sets both ends of the LineRenderer on this GameObject to a and b, at depth z_index.
 */
using UnityEngine;

namespace Bramevex
{
    public class LineBoard : MonoBehaviour
    {
        
        internal void draw(Vector2 a, Vector2 b, float z_index)
        {
            GetComponent<LineRenderer>().SetPosition(0, new Vector3(a.x, a.y, z_index));
            GetComponent<LineRenderer>().SetPosition(1, new Vector3(b.x, b.y, z_index));
        }
    }
}

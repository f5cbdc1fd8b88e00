/*
 * Serializable bet type with no fields; UI code only passes its instances around.
 */
namespace Bramevex.Core
{
    [System.Serializable]
    public class PSPari
    {
    }
}

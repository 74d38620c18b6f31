// Stand-in for Unity UI's Graphic: the base of the UI elements; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
    }
}

// Stand-in for Unity UI's Graphic, Image, Text, Button and Toggle: they keep what the game sets;
// nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;

        /// <summary>Would size the image to its sprite; a blank placeholder has no size.</summary>
        public void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        public string text;
    }
}

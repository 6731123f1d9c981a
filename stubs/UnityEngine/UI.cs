// Stand-in for Unity's UI package (UnityEngine.UI): holders with no output, and LayoutUtility's
// preferred width of a Text.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
        private Material ownMaterial;

        /// <summary>
        /// A material of this Image's own.
        /// </summary>
        public Material material
        {
            get { return ownMaterial ?? (ownMaterial = new Material()); }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition;
    }

    public static class LayoutUtility
    {
        /// <summary>
        /// The width the Text on rect needs: characters x fontSize x 0.5.
        /// </summary>
        public static float GetPreferredWidth(RectTransform rect)
        {
            Text text = rect.GetComponent<Text>();
            return text == null ? 0 : text.text.Length * text.fontSize * 0.5f;
        }
    }
}

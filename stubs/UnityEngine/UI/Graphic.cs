// Stand-in for Unity's UnityEngine.UI.Graphic, Text and Image: plain state, no rendering.
namespace UnityEngine.UI {
    public abstract class Graphic : MonoBehaviour {
        private Color graphicColor = Color.white;

        public virtual Color color {
            get { return graphicColor; }
            set { graphicColor = value; }
        }
    }

    public class Text : Graphic {
        private string textValue = string.Empty;

        public virtual string text {
            get { return textValue; }
            set { textValue = value ?? string.Empty; }
        }
    }

    public class Image : Graphic {
        public Sprite sprite { get; set; }
    }
}

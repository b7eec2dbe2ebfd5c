// Stand-in for Unity's UnityEngine.Camera, Screen, Sprite and SpriteRenderer: an orthographic mapping and a fixed screen size, no rendering.
namespace UnityEngine {
    public class Camera : Behaviour {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>world = position + (screen - screen centre) * (2 * orthographicSize / Screen.height); z from the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            Vector3 origin = transform.position;
            return new Vector3(origin.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                origin.y + (position.y - Screen.height / 2f) * unitsPerPixel, origin.z);
        }
    }

    public static class Screen {
        public static int width {
            get { return 1280; }
        }

        public static int height {
            get { return 720; }
        }
    }

    public class Sprite : Object {
    }

    public class SpriteRenderer : Behaviour {
        public Sprite sprite { get; set; }
    }
}

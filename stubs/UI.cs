// Stand-in for the Unity engine's UI and scene loading (UnityEngine.UI, UnityEngine.SceneManagement),
// with only what src/ calls. Nothing is drawn: the host reads the values.
namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
    }

    public class Slider : Behaviour {
        public float value;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Image : Behaviour {
        public Color color = new Color(1, 1, 1, 1);
        public RectTransform rectTransform => GetComponent<RectTransform>();
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name;
    }

    // Loads from the build list that the host fills with Engine.AddScene.
    public static class SceneManager {
        public static void LoadScene(int sceneBuildIndex) => Engine.Load(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Engine.Load(Engine.SceneIndex(sceneName));
        public static Scene GetActiveScene() => new Scene { name = Engine.SceneName(Engine.activeScene) };
    }
}

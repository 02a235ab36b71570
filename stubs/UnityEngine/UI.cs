// Stand-in for Unity's UI (UnityEngine.UI), UnityEvent (UnityEngine.Events) and scene management
// (UnityEngine.SceneManagement): the UI parts hold their values; LoadScene takes effect at the end
// of the frame through Engine.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public enum Direction { LeftToRight, RightToLeft }
        private float _value;
        public float minValue, maxValue = 1f;
        public Direction direction;
        public float value { get => _value; set => _value = System.Math.Clamp(value, minValue, maxValue); }
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ForEach(call => call());
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}

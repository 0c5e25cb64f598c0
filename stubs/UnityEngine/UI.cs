// Stand-in of the Unity engine (not Unity's code): the UI components and the scene manager.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public float preferredWidth => (text ?? string.Empty).Length * 10f;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public bool IsInteractable() => interactable;
    }

    public class Button : Selectable { }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }

    public class Toggle : Selectable
    {
        bool on;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }

        internal override void OnCloned(Dictionary<Object, Object> map) => onValueChanged = onValueChanged.CloneFor(map);

        /// <summary>Listeners added by code, and the ones a scene binds (target, method, object argument), which clones keep.</summary>
        public class ToggleEvent
        {
            readonly List<Action<bool>> listeners = new List<Action<bool>>();
            readonly List<(Object target, string method, Object argument)> bound = new List<(Object, string, Object)>();

            public void AddListener(Action<bool> call) => listeners.Add(call);
            public void Bind(Object target, string method, Object argument) => bound.Add((target, method, argument));

            public void Invoke(bool value)
            {
                foreach (var call in listeners.ToList()) call(value);
                foreach (var b in bound.ToList()) if (b.target) Engine.Call(b.target, b.method, b.argument);
            }

            internal ToggleEvent CloneFor(Dictionary<Object, Object> map)
            {
                var copy = new ToggleEvent();
                Object Map(Object o) => o != null && map.TryGetValue(o, out var m) ? m : o;
                foreach (var b in bound) copy.bound.Add((Map(b.target), b.method, Map(b.argument)));
                return copy;
            }
        }
    }

    public class Slider : Behaviour
    {
        float current;
        public float minValue = 0f;
        public float maxValue = 1f;
        public float value
        {
            get => current;
            set => current = Math.Max(minValue, Math.Min(maxValue, value));
        }
    }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize;
    }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>As in Unity, the scene changes at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}

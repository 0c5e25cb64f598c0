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

    /// <summary>The calls a scene binds to a UI event (target, method, argument: an object or a string), which clones keep.</summary>
    public class BoundEvent
    {
        readonly List<(Object target, string method, object argument)> bound = new List<(Object, string, object)>();

        public void Bind(Object target, string method, object argument = null) => bound.Add((target, method, argument));

        /// <summary>Whether a call of that object's method (or its component's) is bound, with that argument unless it is null.</summary>
        public bool Binds(GameObject target, string method, string argument = null) => bound.Any(b =>
            b.method == method && (b.target == target || b.target is Component c && c.gameObject == target)
            && (argument == null || string.Equals(b.argument is Object o ? o.name : "" + b.argument, argument, StringComparison.OrdinalIgnoreCase)));

        protected void CallBound()
        {
            foreach (var b in bound.ToList()) if (b.target) Engine.Call(b.target, b.method, b.argument);
        }

        internal T CloneFor<T>(T copy, Dictionary<Object, Object> map) where T : BoundEvent
        {
            foreach (var b in bound) copy.bound.Add((Map(map, b.target), b.method, b.argument is Object o ? Map(map, o) : b.argument));
            return copy;
        }

        internal static Object Map(Dictionary<Object, Object> map, Object o) => o != null && map.TryGetValue(o, out var m) ? m : o;
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override void OnCloned(Dictionary<Object, Object> map) => onClick = onClick.CloneFor(new ButtonClickedEvent(), map);

        public class ButtonClickedEvent : BoundEvent
        {
            public void Invoke() => CallBound();
        }
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }

    public class Toggle : Selectable
    {
        bool on;
        public ToggleGroup group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => on;
            set
            {
                // In a group one toggle stays on: only turning another one on turns it off.
                if (!value && group != null && !group.toggles.Any(t => t != this && t.on)) return;
                if (on == value) return;
                on = value;
                if (value && group != null) foreach (var t in group.toggles) if (t != this) t.isOn = false;
                onValueChanged.Invoke(value);
            }
        }

        internal override void OnCloned(Dictionary<Object, Object> map)
        {
            onValueChanged = onValueChanged.CloneFor(new ToggleEvent(), map);
            group = (ToggleGroup)BoundEvent.Map(map, group);
        }

        /// <summary>Listeners added by code, and the calls a scene binds.</summary>
        public class ToggleEvent : BoundEvent
        {
            readonly List<Action<bool>> listeners = new List<Action<bool>>();

            public void AddListener(Action<bool> call) => listeners.Add(call);

            public void Invoke(bool value)
            {
                foreach (var call in listeners.ToList()) call(value);
                CallBound();
            }
        }
    }

    /// <summary>Keeps one toggle of its group on; the scenes put a group's toggles under it.</summary>
    public class ToggleGroup : Behaviour
    {
        internal IEnumerable<Toggle> toggles => transform.Cast<Transform>().Select(t => t.GetComponent<Toggle>()).Where(t => t != null && t.group == this);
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

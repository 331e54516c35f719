// Stand-in for Unity's engine: the UI widgets and their events, TextMesh Pro's text and dropdown,
// and the scene manager. A widget's value fires onValueChanged only when it changes.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        private UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call) => calls += call;

        public void Invoke(T0 arg0) => calls?.Invoke(arg0);

        // Stores a widget's new value and tells the listeners, when it changes.
        internal void Set(ref T0 field, T0 value)
        {
            if (Equals(field, value)) return;
            field = value;
            Invoke(value);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Behaviour
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        private bool on = true;

        public bool isOn
        {
            get => on;
            set => onValueChanged.Set(ref on, value);
        }
    }

    public class Slider : Behaviour
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        private float current;

        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                onValueChanged.Set(ref current, wholeNumbers ? Mathf.Round(v) : v);
            }
        }
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.Events;

    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public Color color = Color.white;

        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
    }

    public class TMP_Dropdown : Behaviour
    {
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        private int current;

        public int value
        {
            get => current;
            // The value is not clamped here, unlike TextMesh Pro's dropdown, which keeps it within
            // the range of its option list.
            set => onValueChanged.Set(ref current, value);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// LoadScene ignores its build index in this stub, unlike Unity, which loads the scene that has
    /// that index.
    /// </summary>
    public static class SceneManager
    {
        // Only scene 0 exists; it is built again at the frame's end.
        public static void LoadScene(int sceneBuildIndex) => Engine.reload = true;
    }
}

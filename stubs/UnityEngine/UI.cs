// Stand-in for Unity's UI components (UnityEngine.UI: Graphic, Image, Button, Slider, ScrollRect,
// LayoutElement, LayoutRebuilder) and UnityEngine's Canvas and Sprite. Nothing is drawn or laid out.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>An image asset with a name; the host makes one with <c>new Sprite { name = ... }</c>.</summary>
    public sealed class Sprite : Object
    {
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public Camera worldCamera { get; set; }
    }
}

namespace UnityEngine.UI
{
    /// <summary>A drawn UI element: what EventSystem.RaycastAll hits.</summary>
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    /// <summary>Keeps value within [minValue, maxValue], moving it when either bound passes it.</summary>
    public class Slider : MonoBehaviour
    {
        private float _value;
        private float _minValue;
        private float _maxValue = 1f;

        public float value
        {
            get => _value;
            set => _value = Mathf.Clamp(value, _minValue, _maxValue);
        }

        public float minValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                this.value = _value;
            }
        }

        public float maxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                this.value = _value;
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 normalizedPosition { get; set; }
    }

    public class LayoutElement : MonoBehaviour
    {
        public bool ignoreLayout { get; set; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>No-op: the stand-in has no layout.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}

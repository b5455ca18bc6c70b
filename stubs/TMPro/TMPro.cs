// Stand-in for TextMesh Pro (TMPro): text components that hold their text, and an input field.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        private static readonly Regex Tags = new Regex("<[^>]*>");

        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;

        public void SetText(string sourceText) => text = sourceText;

        /// <summary>The text without its rich-text tags.</summary>
        public string GetParsedText() => Tags.Replace(text ?? "", "");
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>An input field whose textComponent shows what it holds.</summary>
    public class TMP_InputField : MonoBehaviour
    {
        private string _text = "";

        public TMP_Text textComponent { get; set; }

        public string text
        {
            get => _text;
            set => SetTextWithoutNotify(value);
        }

        public void SetTextWithoutNotify(string input)
        {
            _text = input ?? "";
            if (textComponent != null) textComponent.text = _text;
        }
    }
}

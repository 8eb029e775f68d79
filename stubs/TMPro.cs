// Stand-in for TextMesh Pro, the engine's text package: a text component that holds its text and
// style values and draws nothing. Fonts and materials are not modelled.
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles { Normal, Italic }

    public enum TextAlignmentOptions { Left, Center }

    public enum TextWrappingModes { NoWrap, Normal }

    public abstract class TMP_Text : Graphic
    {
        public string text;
        public object font;
        public object fontSharedMaterial;
        public float fontSize;
        public FontStyles fontStyle;
        public TextAlignmentOptions alignment;
        public TextWrappingModes textWrappingMode;
    }

    public sealed class TextMeshProUGUI : TMP_Text
    {
    }
}

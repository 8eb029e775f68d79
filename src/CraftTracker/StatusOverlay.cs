/*
 * Builds two hidden UI objects under the given parent: a translucent bar on the bottom edge with a
 * centered italic label, and a wrapped text filling the space above it. CraftingPatches calls
 * ShowUndiscovered and ShowCongrats after each recipe list update, and calls Hide when the new tab
 * is not active. It then reads BarVisible and BarHeight to stretch the list so that the last row
 * stays clear of the bar.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CraftTracker
{
    // Status bar (undiscovered recipes) and congratulation text shown over the recipe list
    // of the crafting tab. The bar sits at the bottom edge of the list.
    internal sealed class StatusOverlay
    {
        /// <summary>
        /// Shared by the bar's height, the bottom offset of the congratulation text and the list
        /// stretching in CraftingPatches.
        /// </summary>
        public const float BarHeight = 30f;

        private readonly GameObject _bar;
        private readonly TMP_Text _barText;
        private readonly TMP_Text _congrats;

        // styleSource is a vanilla TMP text to copy the font from.
        public StatusOverlay(RectTransform parent, TMP_Text styleSource)
        {
            _bar = new GameObject("CraftTracker_Undiscovered", typeof(RectTransform), typeof(Image));
            RectTransform barRect = (RectTransform)_bar.transform;
            barRect.SetParent(parent, false);
            // With both anchors on the bottom edge and the pivot at the bottom, a sizeDelta of (0,
            // 30) gives a strip as wide as the parent and 30 units tall, resting on its bottom.
            barRect.anchorMin = new Vector2(0f, 0f);
            barRect.anchorMax = new Vector2(1f, 0f);
            barRect.pivot = new Vector2(0.5f, 0f);
            barRect.sizeDelta = new Vector2(0f, BarHeight);
            barRect.anchoredPosition = Vector2.zero;

            Image background = _bar.GetComponent<Image>();
            background.color = new Color(0f, 0f, 0f, 0.45f);
            // Turning off raycasts lets clicks pass through the bar to the recipe rows under it.
            background.raycastTarget = false;

            _barText = CreateText(barRect, "Text", styleSource, 18f, new Color(0.85f, 0.85f, 0.85f, 1f));
            _barText.fontStyle = FontStyles.Italic;
            RectTransform barTextRect = (RectTransform)_barText.transform;
            // CreateText stretches the label over the whole bar, so these offsets add 10 units of
            // inner padding on each side.
            barTextRect.offsetMin = new Vector2(10f, 0f);
            barTextRect.offsetMax = new Vector2(-10f, 0f);

            // Fills the list area above the bar.
            _congrats = CreateText(parent, "CraftTracker_Congrats", styleSource, 24f, new Color(1f, 0.83f, 0.35f, 1f));
            RectTransform congratsRect = (RectTransform)_congrats.transform;
            // Raising the bottom edge by BarHeight keeps the message above the bar, even while the
            // bar is hidden.
            congratsRect.offsetMin = new Vector2(20f, BarHeight);
            congratsRect.offsetMax = new Vector2(-20f, 0f);
            _congrats.textWrappingMode = TextWrappingModes.Normal;

            _bar.SetActive(false);
            _congrats.gameObject.SetActive(false);
        }

        public bool BarVisible { get { return _bar.activeSelf; } }

        public void ShowUndiscovered(int count)
        {
            if (count > 0)
            {
                _barText.text = Format(count);
            }
            // A count of 0 or less hides the bar and leaves the old text unchanged.
            _bar.SetActive(count > 0);
            // In uGUI, later siblings draw on top, so each call moves the bar back in front of its
            // siblings.
            _bar.transform.SetAsLastSibling();
        }

        public void ShowCongrats(string message)
        {
            if (message != null)
            {
                _congrats.text = message;
            }
            // A null message hides the text. This is how Hide and a non-empty recipe list clear
            // it.
            _congrats.gameObject.SetActive(message != null);
            _congrats.transform.SetAsLastSibling();
        }

        public void Hide()
        {
            ShowUndiscovered(0);
            ShowCongrats(null);
        }

        private static TMP_Text CreateText(RectTransform parent, string name, TMP_Text styleSource, float size, Color color)
        {
            GameObject go = new GameObject(name, typeof(RectTransform), typeof(TextMeshProUGUI));
            RectTransform rect = (RectTransform)go.transform;
            rect.SetParent(parent, false);
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;

            TMP_Text text = go.GetComponent<TextMeshProUGUI>();
            // Without a source text, the new component keeps its default font.
            if (styleSource != null)
            {
                text.font = styleSource.font;
                text.fontSharedMaterial = styleSource.fontSharedMaterial;
            }
            text.fontSize = size;
            text.color = color;
            text.alignment = TextAlignmentOptions.Center;
            text.raycastTarget = false;
            return text;
        }

        private static string Format(int count)
        {
            try
            {
                // With the default template and a count of 3, this gives "3 not discovered yet". A
                // configured template with a bad placeholder, such as "{1}", throws a
                // FormatException and falls back to the built-in English wording.
                return string.Format(CraftTrackerPlugin.UndiscoveredText.Value, count);
            }
            catch (System.FormatException)
            {
                return count + " not discovered yet";
            }
        }
    }
}

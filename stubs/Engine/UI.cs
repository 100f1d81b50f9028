// Stand-in for Unity's UI (UnityEngine.UI) and TextMeshPro (TMPro): components that keep what the
// plug-in sets on them. Nothing is drawn; the host program's `show` reads the texts.
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced }
        public Sprite sprite;
        public Type type;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
        public Rect uvRect;
    }

    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public enum ScreenMatchMode { MatchWidthOrHeight }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution;
        public ScreenMatchMode screenMatchMode;
        public float matchWidthOrHeight;
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257 }
    public enum TextOverflowModes { Overflow }

    public class TMP_FontAsset : Object { }

    public static class TMP_Settings
    {
        /// <summary>No TextMeshPro settings asset is loaded here, so there is no default font.</summary>
        public static TMP_FontAsset defaultFontAsset { get { return null; } }
    }

    public class TextMeshProUGUI : Graphic
    {
        public string text = "";
        public TMP_FontAsset font;
        public Material fontSharedMaterial;
        public float fontSize;
        public TextAlignmentOptions alignment;
        public bool richText;
        public bool enableWordWrapping;
        public TextOverflowModes overflowMode;
    }
}

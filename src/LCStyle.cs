/*
 * Holds the shared palette and factory helpers that build uGUI objects in one look. EnsureRef
 * captures a font and its material from one of the game's HUD text objects. It clones that
 * material with glow and outline enabled and retries on each call until both are captured. The
 * soft panel, outline ring and scanline textures are generated procedurally on first use and
 * cached in static fields. Each one is flagged HideAndDontSave so later scene changes do not
 * unload it. Tag, Hex and Signed produce TextMeshPro rich-text strings used by both the board and
 * the HUD.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LethalCasinoTracker
{
    /// <summary>Shared look for the UI surfaces (the chalkboard and the in-game HUD): monochrome terminal green.</summary>
    public static class LCStyle
    {
        public static readonly Color Ink = new Color(0.74f, 0.85f, 0.70f);       // primary text
        public static readonly Color Dim = new Color(0.46f, 0.55f, 0.44f);       // secondary / labels
        public static readonly Color Up = new Color(0.56f, 0.96f, 0.52f);       // brighter phosphor for wins
        public static readonly Color Down = new Color(0.95f, 0.46f, 0.36f);      // the only warm colour on the board
        public static readonly Color Header = new Color(0.72f, 0.88f, 0.60f);    // section headers
        public static readonly Color Rule = new Color(0.55f, 0.66f, 0.45f, 0.50f);

        /// <summary>
        /// _font can be set while _mat stays null, for example through the Font() fallback. Ready
        /// requires both.
        /// </summary>
        private static TMP_FontAsset _font;
        private static Material _mat;       // copy of the game's font material with glow + outline enabled
        private static Sprite _softPanel;
        private static Sprite _outline;
        private static Texture2D _scan;

        /// <summary>True once the game's HUD font and material have been captured (the HUD waits on this before building).</summary>
        public static bool Ready { get { EnsureRef(); return _font != null && _mat != null; } }

        /// <summary>
        /// Only RGB is written, so a colour's alpha (such as Rule's 0.5) is not carried into the
        /// tag.
        /// </summary>
        public static string Hex(Color c) { return ColorUtility.ToHtmlStringRGB(c); }
        public static string Tag(string s, Color c) { return "<color=#" + Hex(c) + ">" + s + "</color>"; }
        /// <summary>
        /// Positive values get "+", negatives keep their "-", and zero has no sign. With comma
        /// grouping, 1500 becomes "+1,500" and -20 becomes "-20".
        /// </summary>
        public static string Signed(int v) { return (v > 0 ? "+" : "") + v.ToString("N0"); }

        /// <summary>Captures the game's own HUD font once and copies its material with glow and outline turned on.</summary>
        private static void EnsureRef()
        {
            // Returns early once both are captured. Before HUDManager exists, each call returns
            // quickly and tries again next time.
            if (_font != null && _mat != null) { return; }
            try
            {
                HUDManager src = HUDManager.Instance;
                if (src == null) { return; }
                TextMeshProUGUI probe = null;
                // The first non-null HUD text is used as the probe, in this order: weight counter,
                // first control tip line, clock.
                if (src.weightCounter != null) { probe = src.weightCounter; }
                else if (src.controlTipLines != null && src.controlTipLines.Length != 0) { probe = src.controlTipLines[0]; }
                else if (src.clockNumber != null) { probe = src.clockNumber; }
                if (probe == null) { return; }
                if (probe.font != null) { _font = probe.font; }
                if (probe.fontSharedMaterial == null) { return; }
                // Edits go to a copy, so the game's own shared material, and the text using it, is
                // unchanged.
                _mat = new Material(probe.fontSharedMaterial);
                // Inner catch: if the shader lacks any of these properties, the partly configured
                // copy is still kept.
                try
                {
                    _mat.SetColor("_FaceColor", Color.white);
                    _mat.EnableKeyword("GLOW_ON");
                    _mat.SetColor("_GlowColor", new Color(0.40f, 1.00f, 0.55f, 1f));
                    _mat.SetFloat("_GlowPower", 0.35f);
                    _mat.SetFloat("_GlowOuter", 0.45f);
                    _mat.SetFloat("_GlowInner", 0.05f);
                    _mat.EnableKeyword("OUTLINE_ON");
                    _mat.SetColor("_OutlineColor", new Color(0.00f, 0.08f, 0.03f, 1f));
                    _mat.SetFloat("_OutlineWidth", 0.18f);
                }
                catch { }
            }
            catch { }
        }

        public static TMP_FontAsset Font()
        {
            EnsureRef();
            // Falls back to the TMP default font and stores it in _font. EnsureRef keeps trying
            // for the material, since _mat is still null.
            if (_font == null) { try { _font = TMP_Settings.defaultFontAsset; } catch { } }
            return _font;
        }

        public static Canvas OverlayCanvas(string name, int sortingOrder)
        {
            GameObject go = new GameObject(name);
            // Survives scene loads. The owner must destroy it, as HUDController does in OnDestroy.
            Object.DontDestroyOnLoad(go);
            Canvas c = go.AddComponent<Canvas>();
            c.renderMode = RenderMode.ScreenSpaceOverlay;
            c.sortingOrder = sortingOrder;
            CanvasScaler scaler = go.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920, 1080);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            // Scales against 1920x1080, weighting width and height equally.
            scaler.matchWidthOrHeight = 0.5f;
            return c;
        }

        public static Image Panel(Transform parent, Color color)
        {
            GameObject go = new GameObject("Panel");
            go.transform.SetParent(parent, false);
            Image img = go.AddComponent<Image>();
            img.color = color;
            // Not a raycast target, so the panel never blocks UI clicks.
            img.raycastTarget = false;
            return img;
        }

        public static Image SoftPanel(Transform parent, Color color)
        {
            GameObject go = new GameObject("Panel");
            go.transform.SetParent(parent, false);
            Image img = go.AddComponent<Image>();
            img.sprite = SoftSprite();
            img.type = Image.Type.Sliced;
            img.color = color;
            img.raycastTarget = false;
            return img;
        }

        /// <summary>Thin border ring drawn with a sliced outline sprite.</summary>
        public static Image Box(Transform parent, Color color)
        {
            GameObject go = new GameObject("Box");
            go.transform.SetParent(parent, false);
            Image img = go.AddComponent<Image>();
            img.sprite = OutlineSprite();
            img.type = Image.Type.Sliced;
            img.color = color;
            img.raycastTarget = false;
            return img;
        }

        /// <summary>
        /// Builds a 16x16 texture with an opaque 2-pixel ring. The 4-pixel slice border contains
        /// the ring, so when the sprite is stretched the edges stay 2 pixels thick and only the
        /// clear centre grows.
        /// </summary>
        private static Sprite OutlineSprite()
        {
            if (_outline != null) { return _outline; }
            const int size = 16;
            const int border = 4;
            const int thick = 2;
            Texture2D tex = new Texture2D(size, size, TextureFormat.RGBA32, false);
            tex.wrapMode = TextureWrapMode.Clamp;
            for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
            {
                bool ring = x < thick || x >= size - thick || y < thick || y >= size - thick;
                tex.SetPixel(x, y, new Color(1f, 1f, 1f, ring ? 1f : 0f));
            }
            tex.Apply();
            tex.hideFlags = HideFlags.HideAndDontSave;
            _outline = Sprite.Create(tex, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100f, 0u, SpriteMeshType.FullRect,
                new Vector4(border, border, border, border));
            return _outline;
        }

        public static RawImage Scanlines(Transform parent, Color color)
        {
            GameObject go = new GameObject("Scanlines");
            go.transform.SetParent(parent, false);
            RawImage img = go.AddComponent<RawImage>();
            img.texture = ScanTex();
            img.color = color;
            img.raycastTarget = false;
            return img;
        }

        public static TextMeshProUGUI Text(Transform parent, string name, float size, TextAlignmentOptions align, bool nativeGlow)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            TextMeshProUGUI t = go.AddComponent<TextMeshProUGUI>();
            t.font = Font();
            // The glow material is applied only when requested and already captured. Otherwise the
            // text keeps the font's default material.
            if (nativeGlow && _mat != null) { t.fontSharedMaterial = _mat; }
            t.fontSize = size;
            t.color = Ink;
            t.alignment = align;
            t.richText = true;
            // Wrapping is off and overflow is allowed, so long lines extend past the rect instead
            // of breaking.
            t.enableWordWrapping = false;
            t.overflowMode = TextOverflowModes.Overflow;
            t.raycastTarget = false;
            return t;
        }

        /// <summary>
        /// Fills the parent, inset by the padding. For example, padX 16 and padY 12 leave 16 units
        /// on the left and right and 12 on the top and bottom.
        /// </summary>
        public static void Stretch(RectTransform rt, float padX, float padY)
        {
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = new Vector2(padX, padY);
            rt.offsetMax = new Vector2(-padX, -padY);
        }

        /// <summary>White sprite with soft, faded edges: gives sliced panels their rounded corners.</summary>
        private static Sprite SoftSprite()
        {
            if (_softPanel != null) { return _softPanel; }
            const int size = 32;
            const int border = 12;
            Texture2D tex = new Texture2D(size, size, TextureFormat.RGBA32, false);
            tex.wrapMode = TextureWrapMode.Clamp;
            for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
            {
                // Distance in pixels to the nearest texture edge.
                float edge = Mathf.Min(Mathf.Min(x, size - 1 - x), Mathf.Min(y, size - 1 - y));
                float a = Mathf.Clamp01(edge / border);
                // Smoothstep on the clamped ratio. For example, x=6, y=20 gives edge 6, a = 6/12 =
                // 0.5, and smoothstep 0.5. Corner pixels are fully clear, and pixels at least 12
                // from every edge are opaque.
                a = a * a * (3f - 2f * a);
                tex.SetPixel(x, y, new Color(1f, 1f, 1f, a));
            }
            tex.Apply();
            tex.hideFlags = HideFlags.HideAndDontSave;
            // The slice border equals the fade width, so the soft edge keeps its size while only
            // the opaque centre stretches.
            _softPanel = Sprite.Create(tex, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100f, 0u, SpriteMeshType.FullRect, new Vector4(border, border, border, border));
            return _softPanel;
        }

        /// <summary>A 1x3 texture: two clear rows and one dark row, repeated vertically by the RawImage.</summary>
        private static Texture2D ScanTex()
        {
            if (_scan != null) { return _scan; }
            _scan = new Texture2D(1, 3, TextureFormat.RGBA32, false);
            // Repeat tiling lets uvRect stack the rows, and Point filtering keeps the dark line
            // sharp instead of blurring it.
            _scan.wrapMode = TextureWrapMode.Repeat;
            _scan.filterMode = FilterMode.Point;
            _scan.SetPixel(0, 0, new Color(0f, 0f, 0f, 0f));
            _scan.SetPixel(0, 1, new Color(0f, 0f, 0f, 0f));
            _scan.SetPixel(0, 2, new Color(0f, 0f, 0f, 1f));
            _scan.Apply();
            _scan.hideFlags = HideFlags.HideAndDontSave;
            return _scan;
        }
    }
}

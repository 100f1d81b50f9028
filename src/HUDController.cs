/*
 * Draws a small top-right screen overlay listing each crew member's session delta and the crew
 * net. The overlay is built lazily on the first frame LCStyle.Ready is true, because it needs the
 * game's captured HUD font. Each frame it is shown only while the ship has landed, is not leaving,
 * and the planet name contains "Gordion". While visible, panel size, position and text are
 * recomputed every frame from config and TrackerManager.
 */
using System.Collections.Generic;
using GameNetcodeStuff;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LethalCasinoTracker
{
    /// <summary>Compact crew HUD shown at the Gordion company building: each player's crew-net this session + the crew total.</summary>
    public class HUDController : MonoBehaviour
    {
        private GameObject _root;
        private RectTransform _panel;
        private RawImage _scan;
        private TextMeshProUGUI _text;
        /// <summary>
        /// Stays false until Build succeeds. Build is retried every frame, and _root, _panel and
        /// _text are valid only once this is true.
        /// </summary>
        private bool _built;

        private void Build()
        {
            if (!LCStyle.Ready) { return; }
            Canvas canvas = LCStyle.OverlayCanvas("LCCT_HUD", 800);
            _root = canvas.gameObject;

            Image panel = LCStyle.SoftPanel(_root.transform, new Color(0.02f, 0.04f, 0.03f, 0.50f));
            _panel = panel.rectTransform;
            // Anchor and pivot are both top-right, so the negative anchoredPosition set in Update
            // moves the panel left and down from that corner by the margins.
            _panel.anchorMin = new Vector2(1f, 1f);
            _panel.anchorMax = new Vector2(1f, 1f);
            _panel.pivot = new Vector2(1f, 1f);

            _scan = LCStyle.Scanlines(panel.transform, new Color(0f, 0f, 0f, 0.18f));
            LCStyle.Stretch(_scan.rectTransform, 3f, 3f);

            _text = LCStyle.Text(panel.transform, "Text", Plugin.HudFontSize(), TextAlignmentOptions.TopLeft, true);
            LCStyle.Stretch(_text.rectTransform, 16f, 12f);
            _built = true;
        }

        private void Update()
        {
            if (!_built) { Build(); if (!_built) { return; } }

            TrackerManager tm = TrackerManager.Instance;
            StartOfRound sor = StartOfRound.Instance;
            bool show = Plugin.HudEnabled() && tm != null && sor != null
                        && sor.shipHasLanded && !sor.shipIsLeaving && IsGordion(sor);
            // SetActive is called only when visibility changes.
            if (_root.activeSelf != show) { _root.SetActive(show); }
            if (!show) { return; }

            List<PlayerControllerB> crew = GetCrew(sor);
            float line = Plugin.HudFontSize() * 1.34f;
            float height = (crew.Count + 4) * line + 22f;
            _panel.sizeDelta = new Vector2(Plugin.HudWidth(), height);
            _panel.anchoredPosition = new Vector2(-Plugin.HudMarginX(), -Plugin.HudMarginY());
            // Tiling the 3-pixel scan texture height/3 times makes each pixel row about one unit
            // tall. At height 209.6 that is about 69.9 repeats.
            if (_scan != null) { _scan.uvRect = new Rect(0f, 0f, 1f, height / 3f); }

            _text.text = BuildText(tm, crew);
        }

        private static string BuildText(TrackerManager tm, List<PlayerControllerB> crew)
        {
            string rule = LCStyle.Tag("------------------------", LCStyle.Rule);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(LCStyle.Tag("SESSION", LCStyle.Header)).Append('\n');
            sb.Append(rule).Append('\n');
            for (int i = 0; i < crew.Count; i++)
            {
                PlayerControllerB pl = crew[i];
                string name = string.IsNullOrEmpty(pl.playerUsername) ? "Player " + pl.playerClientId : pl.playerUsername;
                sb.Append(LCStyle.Tag(Trunc(name, 12), LCStyle.Ink));
                int delta;
                // Players with no entry, or a zero delta, show their name only.
                if (tm.TryGetSessionDelta(pl.playerClientId, out delta) && delta != 0)
                {
                    Color c = delta > 0 ? LCStyle.Up : LCStyle.Down;
                    sb.Append("<pos=60%>").Append(LCStyle.Tag(LCStyle.Signed(delta), c));
                }
                sb.Append('\n');
            }
            sb.Append(rule).Append('\n');
            int crewNet = tm.CrewNet();
            // Zero is drawn in Ink and written as plain "0".
            Color tot = crewNet > 0 ? LCStyle.Up : (crewNet < 0 ? LCStyle.Down : LCStyle.Ink);
            sb.Append(LCStyle.Tag("CREW", LCStyle.Dim)).Append("<pos=60%>").Append(LCStyle.Tag(crewNet == 0 ? "0" : LCStyle.Signed(crewNet), tot));
            return sb.ToString();
        }

        private static bool IsGordion(StartOfRound sor)
        {
            SelectableLevel lvl = sor.currentLevel;
            if (lvl == null || string.IsNullOrEmpty(lvl.PlanetName)) { return false; }
            // Case-insensitive substring match, so any planet name containing "gordion" qualifies.
            return lvl.PlanetName.IndexOf("Gordion", System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static List<PlayerControllerB> GetCrew(StartOfRound sor)
        {
            List<PlayerControllerB> result = new List<PlayerControllerB>();
            PlayerControllerB[] all = sor.allPlayerScripts;
            if (all == null) { return result; }
            foreach (PlayerControllerB pl in all)
            {
                if (pl == null) { continue; }
                // Dead players are kept so their deltas still show. Slots with neither flag set
                // are skipped.
                if (pl.isPlayerControlled || pl.isPlayerDead) { result.Add(pl); }
            }
            return result;
        }

        private static string Trunc(string s, int max) { if (string.IsNullOrEmpty(s)) { return ""; } return s.Length > max ? s.Substring(0, max) : s; }

        private void OnDestroy()
        {
            if (_root != null) { Destroy(_root); }
        }
    }
}

/*
 * Shows a world-space records board beside the casino building and keeps it attached to that
 * building's transform every frame. The building type is looked up by name once in Start. Update
 * searches the scene for an instance at most once per 1.5 seconds of real time, builds the board
 * when one is found, and destroys the board when the building disappears. The board text is
 * rebuilt only when TrackerManager.RecordsDirty or the local _dirty flag is set. Both flags are
 * then cleared, so this component resets the tracker's flag after it reads the records.
 */
using System;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LethalCasinoTracker
{
    /// <summary>World-space records board that follows the casino building (LethalCasino.Custom.CasinoBuilding).</summary>
    public class ChalkboardController : MonoBehaviour
    {
        /// <summary>
        /// Resolved once in Start. When it is null, Update returns at once, so the board is never
        /// searched for or built.
        /// </summary>
        private Type _buildingType;
        private Component _building;
        /// <summary>
        /// Real-time threshold for the next FindObjectOfType scan. It starts at 0, so the first
        /// eligible frame searches immediately.
        /// </summary>
        private float _nextSearch;
        private GameObject _board;
        private TextMeshProUGUI _text;
        /// <summary>
        /// Starts true and is set again by BuildBoard, so a new board gets its text even when the
        /// tracker has flagged no changes.
        /// </summary>
        private bool _dirty = true;

        private void Start()
        {
            _buildingType = AccessTools.TypeByName("LethalCasino.Custom.CasinoBuilding");
            if (_buildingType == null) { Plugin.Log.LogWarning("CasinoBuilding type not found; chalkboard disabled."); }
        }

        private void Update()
        {
            if (!Plugin.ChalkboardEnabled() || _buildingType == null) { return; }
            // Searches only while no building is held. A destroyed Unity object compares equal to
            // null, so a building that goes away takes the board with it and searching starts
            // again.
            if (_building == null && Time.realtimeSinceStartup >= _nextSearch)
            {
                // Scene-wide FindObjectOfType is throttled to one scan per 1.5 s.
                _nextSearch = Time.realtimeSinceStartup + 1.5f;
                _building = FindObjectOfType(_buildingType) as Component;
                if (_building != null && _board == null) { BuildBoard(); }
            }

            if (_building == null)
            {
                if (_board != null) { Destroy(_board); _board = null; }
                return;
            }
            if (_board == null) { return; }

            // Follow the building's position and rotation every frame.
            Transform bt = _building.transform;
            // X and Z offsets follow the building's own right and forward axes, while Y is world
            // up. For example, X=2 puts the board 2 units to the building's right however it is
            // rotated.
            _board.transform.position = bt.position + bt.right * Plugin.ChalkOffsetX()
                                      + Vector3.up * Plugin.ChalkOffsetY()
                                      + bt.forward * Plugin.ChalkOffsetZ();
            // Face the same direction as the casino, turned by the configured yaw.
            Vector3 facing = bt.forward;
            // Flattening to the horizontal plane keeps the board upright. If forward points almost
            // straight up or down, the flattened vector is near zero and LookRotation has no
            // usable direction, so world forward is used instead.
            facing.y = 0f;
            if (facing.sqrMagnitude < 0.0001f) { facing = Vector3.forward; }
            // The configured yaw is multiplied on the left, so it spins the board about world up
            // on top of the base facing.
            _board.transform.rotation = Quaternion.AngleAxis(Plugin.ChalkYaw(), Vector3.up) * Quaternion.LookRotation(facing.normalized, Vector3.up);

            TrackerManager tm = TrackerManager.Instance;
            if (tm != null)
            {
                if (tm.RecordsDirty || _dirty)
                {
                    RefreshText(tm);
                    tm.RecordsDirty = false;
                    _dirty = false;
                }
            }
        }

        private void OnDestroy()
        {
            if (_board != null) { Destroy(_board); }
        }

        private void BuildBoard()
        {
            _board = new GameObject("LCCasinoChalkboard");
            // Scale is read only here. Later config changes take effect only when the board is
            // rebuilt.
            _board.transform.localScale = Vector3.one * Plugin.ChalkScale();

            Canvas canvas = _board.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.WorldSpace;
            // Canvas is 520x360 units before the scale is applied.
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(520f, 360f);

            Image bgImg = LCStyle.Panel(_board.transform, new Color(0.05f, 0.08f, 0.06f, 0.96f));
            LCStyle.Stretch(bgImg.rectTransform, 0f, 0f);

            // Green rule along the top edge.
            RectTransform topRule = LCStyle.Panel(bgImg.transform, new Color(0.40f, 0.52f, 0.36f, 0.5f)).rectTransform;
            // Anchors span the full top edge and the pivot sits at the top, so the 3-unit height
            // grows downward from the edge.
            topRule.anchorMin = new Vector2(0f, 1f); topRule.anchorMax = new Vector2(1f, 1f); topRule.pivot = new Vector2(0.5f, 1f);
            topRule.sizeDelta = new Vector2(0f, 3f);
            topRule.anchoredPosition = Vector2.zero;

            _text = LCStyle.Text(_board.transform, "Text", 22f, TextAlignmentOptions.TopLeft, false);
            _text.color = new Color(0.88f, 0.93f, 0.83f);
            LCStyle.Stretch(_text.rectTransform, 26f, 22f);
            _dirty = true;
            Plugin.Log.LogInfo("Chalkboard spawned at casino " + _building.transform.position.ToString("F1"));
        }

        private void RefreshText(TrackerManager tm)
        {
            if (_text == null) { return; }
            var recs = tm.GetRecordsSorted();
            PlayerRunRecord biggestWin;
            PlayerRunRecord biggestLoss;
            FindExtremes(recs, out biggestWin, out biggestLoss);

            string rule = LCStyle.Tag("------------------------------", LCStyle.Rule);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(LCStyle.Tag("ALL-TIME CASINO RECORDS", LCStyle.Header)).Append('\n');
            sb.Append(rule).Append('\n');
            Color nameColor = new Color(0.88f, 0.93f, 0.83f);
            sb.Append(LCStyle.Tag("BIGGEST WIN", LCStyle.Dim)).Append("<pos=38%>");
            // A win is shown only when it is positive, otherwise a dash. Columns are placed with
            // TMP <pos> tags at 38% and 70% of the width, and names are cut to 11 characters.
            if (biggestWin != null && biggestWin.biggestSingleWin > 0) { sb.Append(LCStyle.Tag(Trunc(biggestWin.username, 11), nameColor)).Append("<pos=70%>").Append(LCStyle.Tag("+" + biggestWin.biggestSingleWin.ToString("N0"), LCStyle.Up)); }
            else { sb.Append(LCStyle.Tag("-", LCStyle.Dim)); }
            sb.Append('\n');
            sb.Append(LCStyle.Tag("BIGGEST LOSS", LCStyle.Dim)).Append("<pos=38%>");
            if (biggestLoss != null && biggestLoss.biggestSingleLoss > 0) { sb.Append(LCStyle.Tag(Trunc(biggestLoss.username, 11), nameColor)).Append("<pos=70%>").Append(LCStyle.Tag("-" + biggestLoss.biggestSingleLoss.ToString("N0"), LCStyle.Down)); }
            else { sb.Append(LCStyle.Tag("-", LCStyle.Dim)); }
            sb.Append('\n');
            sb.Append(rule).Append('\n');
            sb.Append(LCStyle.Tag("TOTAL GAMES", LCStyle.Dim)).Append("<pos=38%>").Append(tm.TotalGames());
            _text.text = sb.ToString();
        }

        /// <summary>
        /// Linear scan over the list. Comparisons are strict, so on a tie the earlier record in the
        /// sorted list wins. An empty list leaves both outputs null, which RefreshText shows as
        /// dashes. The win and loss can come from different players.
        /// </summary>
        private static void FindExtremes(System.Collections.Generic.List<PlayerRunRecord> recs, out PlayerRunRecord biggestWin, out PlayerRunRecord biggestLoss)
        {
            biggestWin = null;
            biggestLoss = null;
            for (int i = 0; i < recs.Count; i++)
            {
                PlayerRunRecord r = recs[i];
                if (biggestWin == null || r.biggestSingleWin > biggestWin.biggestSingleWin) { biggestWin = r; }
                if (biggestLoss == null || r.biggestSingleLoss > biggestLoss.biggestSingleLoss) { biggestLoss = r; }
            }
        }

        /// <summary>
        /// Null or empty becomes "". For example, "ABCDEFGHIJKLMN" with max 11 becomes
        /// "ABCDEFGHIJK".
        /// </summary>
        private static string Trunc(string s, int max) { if (string.IsNullOrEmpty(s)) { return ""; } return s.Length > max ? s.Substring(0, max) : s; }
    }
}

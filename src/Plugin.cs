/*
 * Binds the mod's settings from its BepInEx config file, applies its Harmony patches and builds
 * the tracker, HUD and chalkboard components on one hidden object that survives scene loads. Awake
 * runs once when BepInEx adds the plug-in. Every getter reads an entry that Awake binds, so a
 * getter called before Awake throws a NullReferenceException. The setting fields are private, so
 * other classes read them through the static getters. They log through the static Log, which Awake
 * also fills. The patches are applied before the three components are added.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace LethalCasinoTracker
{
    /// <summary>
    /// The class BepInEx loads: binds the settings, patches the casino machines and creates the
    /// tracker, the HUD and the chalkboard on one object that outlives scene loads.
    /// </summary>
    [BepInPlugin(Guid, "Lethal Casino Tracker", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Used both as the BepInPlugin id and as the Harmony instance id. BepInEx also names the
        /// plug-in's config file after it, so the file is LethalCasinoTracker.cfg.
        /// </summary>
        public const string Guid = "LethalCasinoTracker";
        public static ManualLogSource Log;

        private static ConfigEntry<bool> _hudEnabled;
        private static ConfigEntry<float> _hudFontSize;
        private static ConfigEntry<float> _hudWidth;
        private static ConfigEntry<float> _hudMarginX;
        private static ConfigEntry<float> _hudMarginY;
        private static ConfigEntry<bool> _chalkboardEnabled;
        private static ConfigEntry<float> _chalkOffsetX;
        private static ConfigEntry<float> _chalkOffsetY;
        private static ConfigEntry<float> _chalkOffsetZ;
        private static ConfigEntry<float> _chalkYaw;
        private static ConfigEntry<float> _chalkScale;
        private static ConfigEntry<bool> _verboseLogging;

        /// <summary>
        /// Each getter reads the entry's Value at the moment of the call, not a copy taken in
        /// Awake.
        /// </summary>
        public static bool HudEnabled() { return _hudEnabled.Value; }
        public static float HudFontSize() { return _hudFontSize.Value; }
        public static float HudWidth() { return _hudWidth.Value; }
        public static float HudMarginX() { return _hudMarginX.Value; }
        public static float HudMarginY() { return _hudMarginY.Value; }
        public static bool ChalkboardEnabled() { return _chalkboardEnabled.Value; }
        public static float ChalkOffsetX() { return _chalkOffsetX.Value; }
        public static float ChalkOffsetY() { return _chalkOffsetY.Value; }
        public static float ChalkOffsetZ() { return _chalkOffsetZ.Value; }
        public static float ChalkYaw() { return _chalkYaw.Value; }
        public static float ChalkScale() { return _chalkScale.Value; }
        public static bool VerboseLogging { get { return _verboseLogging.Value; } }

        private void Awake()
        {
            Log = Logger;
            _hudEnabled = Config.Bind("HUD", "Enabled", true, "Show the crew's session results at the company building.");
            _hudFontSize = Config.Bind("HUD", "FontSize", 20f, "Font size of the HUD text.");
            _hudWidth = Config.Bind("HUD", "Width", 260f, "Width of the HUD panel.");
            _hudMarginX = Config.Bind("HUD", "MarginX", 24f, "Gap between the panel and the right edge of the screen.");
            _hudMarginY = Config.Bind("HUD", "MarginY", 24f, "Gap between the panel and the top edge of the screen.");
            _chalkboardEnabled = Config.Bind("Chalkboard", "Enabled", true, "Show the all-time records board at the casino building.");
            _chalkOffsetX = Config.Bind("Chalkboard", "OffsetX", 0f, "Board offset along the building's right.");
            _chalkOffsetY = Config.Bind("Chalkboard", "OffsetY", 3f, "Board height above the building.");
            _chalkOffsetZ = Config.Bind("Chalkboard", "OffsetZ", 4f, "Board offset along the building's forward.");
            _chalkYaw = Config.Bind("Chalkboard", "Yaw", 0f, "Degrees the board is turned from the building's facing.");
            // At the default of 0.01, the 520 by 360-unit board spans 5.2 by 3.6 world units.
            _chalkScale = Config.Bind("Chalkboard", "Scale", 0.01f, "World size of one board unit (the board is 520 by 360 units).");
            _verboseLogging = Config.Bind("Debug", "VerboseLogging", false, "Log each casino payout and how it was attributed.");

            CasinoHooks.ApplyPatches(new Harmony(Guid));

            GameObject host = new GameObject("LethalCasinoTracker");
            DontDestroyOnLoad(host);
            // HideAndDontSave keeps the object out of the scene hierarchy and out of saved scenes.
            // DontDestroyOnLoad above keeps it through scene changes.
            host.hideFlags = HideFlags.HideAndDontSave;
            // Unity runs each component's Awake inside AddComponent, so the tracker's Awake has
            // already run before the HUD and the chalkboard are added.
            host.AddComponent<TrackerManager>();
            host.AddComponent<HUDController>();
            host.AddComponent<ChalkboardController>();
            Log.LogInfo("Lethal Casino Tracker loaded.");
        }
    }
}

/*
 * Registers a BepInEx plugin whose Awake binds five settings into static fields and then applies
 * every Harmony patch in this assembly, and whose OnDestroy removes them. CraftingPatches and
 * StatusOverlay read these fields while the crafting window is built and refreshed. The settings
 * are bound before PatchAll, so any patched method that reads them finds them already set.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;

namespace CraftTracker
{
    [BepInPlugin(ModGuid, ModName, ModVersion)]
    public class CraftTrackerPlugin : BaseUnityPlugin
    {
        public const string ModGuid = "com.prirotra.crafttracker";
        public const string ModName = "CraftTracker";
        public const string ModVersion = PluginInfo.Version;

        /// <summary>
        /// Static fields, so the static Harmony patch classes can read the settings without a
        /// plugin instance.
        /// </summary>
        internal static ConfigEntry<string> TabName;
        internal static ConfigEntry<bool> ShowUndiscovered;
        internal static ConfigEntry<string> UndiscoveredText;
        internal static ConfigEntry<string> CongratsText;
        internal static ConfigEntry<string> CongratsSoFarText;

        private Harmony _harmony;

        private void Awake()
        {
            TabName = Config.Bind("General", "TabName", "Not crafted",
                "Label of the crafting tab. Takes effect after restarting the game.");
            ShowUndiscovered = Config.Bind("General", "ShowUndiscovered", true,
                "Show how many recipes of this station you have not discovered yet.");
            UndiscoveredText = Config.Bind("General", "UndiscoveredText", "{0} not discovered yet",
                "Text of the undiscovered indicator; {0} is the number of recipes.");
            CongratsText = Config.Bind("General", "CongratsText", "Congrats! You have crafted every item of it!",
                "Shown in the tab when every recipe of the station has been crafted.");
            CongratsSoFarText = Config.Bind("General", "CongratsSoFarText",
                "Congrats! You have crafted every item you have discovered so far. There are still more items to craft that you have not discovered yet!",
                "Shown in the tab when every discovered recipe has been crafted, but some are still undiscovered.");

            // The Harmony id reuses ModGuid, so UnpatchSelf removes only the patches made under
            // this id.
            _harmony = new Harmony(ModGuid);
            _harmony.PatchAll(typeof(CraftTrackerPlugin).Assembly);
        }

        private void OnDestroy()
        {
            // The null-conditional covers OnDestroy running when Awake never created the Harmony
            // instance.
            _harmony?.UnpatchSelf();
        }
    }
}

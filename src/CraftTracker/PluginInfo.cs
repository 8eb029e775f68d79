/*
 * Holds the version constant that CraftTrackerPlugin passes to BepInPlugin as ModVersion.
 */
namespace CraftTracker
{
    internal static class PluginInfo
    {
        public const string Version = "1.0.0";
    }
}

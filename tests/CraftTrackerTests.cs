using System.IO;
using System.Linq;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The tests change static state (patches, the game's instance fields).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CraftTracker.Tests
{
    // Each test loads the plug-in as the loader does, wakes the game's window, clicks through its
    // buttons and reads what the window shows.
    public sealed class CraftTrackerTests : System.IDisposable
    {
        private const string ConfigPath = "BepInEx/config/com.prirotra.crafttracker.cfg";
        /// <summary>
        /// Expected while some recipe at the station is still undiscovered. Once none is, the
        /// configured CongratsText shows instead.
        /// </summary>
        private const string SoFarText = "Congrats! You have crafted every item you have discovered so far. There are still more items to craft that you have not discovered yet!";

        private readonly CraftingStation _station = new CraftingStation();
        private readonly PlayerProfile _profile = new PlayerProfile();
        private CraftTrackerPlugin _plugin;

        // At a workbench: Club crafted once, Torch and Hammer known, Repair kit known and
        // upgrade-only, Stone axe not discovered.
        public CraftTrackerTests()
        {
            Player.m_localPlayer = new Player { m_currentStation = _station };
            Player.m_localPlayer.m_knownRecipes.UnionWith(new[] { "Club", "Torch", "Hammer", "Repair kit" });
            ObjectDB.instance = new ObjectDB();
            foreach (string name in new[] { "Club", "Torch", "Hammer", "Repair kit", "Stone axe" })
            {
                AddRecipe(name).m_noCraftOnlyUpgrade = name == "Repair kit";
            }
            Game.instance = new Game { m_playerProfile = _profile };
            // Club's count becomes 1, so the new tab leaves Club out while Torch and Hammer stay
            // listed.
            _profile.IncrementStatItemCraft("Club");
            // Starts with no global keys and no installed DLCs; the tests add them where needed.
            ZoneSystem.instance = new ZoneSystem();
            DLCMan.instance = new DLCMan();
        }

        public void Dispose()
        {
            if (_plugin != null)
            {
                Object.Destroy(_plugin);
            }
            File.Delete(ConfigPath);
            // Static and read by each new window's Awake, so a value set by one test must not
            // reach the next.
            InventoryGui.s_layoutTabRow = false;
        }

        [Fact]
        public void Load_BindsSettingsAndAppliesPatches_DestroyRemovesThem()
        {
            // Open puts these lines under a [General] header. The count of 1 is Stone axe, the
            // only recipe at the station that is not known.
            InventoryGui gui = Open("TabName = To do\nUndiscoveredText = {0} hidden");
            Tab(gui).onClick.Invoke();
            Assert.Equal("TO DO", Tab(gui).GetComponentInChildren<TMP_Text>(true).text);
            Assert.Equal("1 hidden", Shown(gui, "CraftTracker_Undiscovered"));

            Object.Destroy(_plugin);
            _plugin = null;
            // After the plug-in is destroyed, nothing stays patched under its GUID and a window
            // created afterwards has no new tab, so Tab gives null.
            Assert.False(Harmony.HasAnyPatches(CraftTrackerPlugin.ModGuid));
            Assert.Null(Tab(new GameObject("InventoryGui").AddComponent<InventoryGui>()));
        }

        [Fact]
        public void NewTab_IsUpgradeCopyRightAfterIt()
        {
            InventoryGui gui = Open();
            Button tab = Tab(gui);
            Assert.Equal(gui.m_tabUpgrade.transform.GetSiblingIndex() + 1, tab.transform.GetSiblingIndex());
            Assert.Equal("NOT CRAFTED", tab.GetComponentInChildren<TMP_Text>(true).text);
            Assert.Equal("UPGRADE", gui.m_tabUpgrade.GetComponentInChildren<TMP_Text>(true).text);
            // 400 is Upgrade's 250 plus the 150 step from Craft at 100 to Upgrade, so the new tab
            // continues the row's spacing.
            Assert.Equal(new Vector2(400f, 0f), ((RectTransform)tab.transform).anchoredPosition);
        }

        [Fact]
        public void NewTab_TakesUpgradeSlotWhileHidden_AndLeavesLayoutGroupPlacement()
        {
            // A station that cannot upgrade hides Upgrade, and the test expects the new tab to sit
            // at Upgrade's 250 instead.
            _station.m_canUpgrade = false;
            InventoryGui gui = Open();
            Assert.Equal(new Vector2(250f, 0f), ((RectTransform)Tab(gui).transform).anchoredPosition);

            _station.m_canUpgrade = true;
            // With a layout group on the row, the tab is expected to keep the copied 250 even
            // though Upgrade is shown.
            InventoryGui.s_layoutTabRow = true;
            InventoryGui laidOut = new GameObject("InventoryGui").AddComponent<InventoryGui>();
            laidOut.Show();
            Assert.Equal(new Vector2(250f, 0f), ((RectTransform)Tab(laidOut).transform).anchoredPosition);
        }

        [Fact]
        public void Clicks_SwitchBetweenNewTabAndVanillaTabs()
        {
            InventoryGui gui = Open();
            Tab(gui).onClick.Invoke();
            Assert.Equal(3, gui.m_activeGroup);
            Assert.False(Tab(gui).interactable);
            Assert.True(gui.m_tabCraft.interactable);

            gui.m_tabUpgrade.onClick.Invoke();
            Assert.True(Tab(gui).interactable);
            Assert.Empty(Rows(gui));

            Tab(gui).onClick.Invoke();
            Assert.True(gui.m_tabUpgrade.interactable);
            gui.m_tabCraft.onClick.Invoke();
            Assert.True(Tab(gui).interactable);
            // Back on Craft, every known recipe at the station is listed, including the crafted
            // Club and the upgrade-only Repair kit.
            Assert.Equal(new[] { "Club", "Torch", "Hammer", "Repair kit" }, Rows(gui));
        }

        [Fact]
        public void AwayFromStation_NewTabHidesAndStopsBeingActive()
        {
            AddRecipe("Stick").m_craftingStation = null;
            InventoryGui gui = Open();
            Tab(gui).onClick.Invoke();
            Player.m_localPlayer.m_currentStation = null;
            gui.Show();
            Assert.False(Tab(gui).gameObject.activeSelf);
            Assert.Null(Shown(gui, "CraftTracker_Undiscovered"));

            Player.m_localPlayer.m_currentStation = _station;
            gui.Show();
            Assert.True(Tab(gui).gameObject.activeSelf && Tab(gui).interactable);
            Assert.Equal(new[] { "Club", "Torch", "Hammer", "Repair kit" }, Rows(gui));
        }

        [Fact]
        public void NewTab_ListsKnownRecipesNeverCrafted_AllWithoutProfile()
        {
            // A count of 0 still counts as never crafted. The result leaves out the crafted Club
            // and the upgrade-only Repair kit.
            _profile.m_playerStats[0].m_itemCraftStats["Torch"] = 0f;
            InventoryGui gui = Open();
            Tab(gui).onClick.Invoke();
            Assert.Equal(new[] { "Torch", "Hammer" }, Rows(gui));

            // With no game instance there are no craft counts, so Club is listed too.
            Game.instance = null;
            gui.Show();
            Assert.Equal(new[] { "Club", "Torch", "Hammer" }, Rows(gui));
        }

        [Fact]
        public void Bar_ShowsCount_StretchesShortListOnly_HidesOnVanillaTabs()
        {
            InventoryGui gui = Open();
            Tab(gui).onClick.Invoke();
            Assert.Equal("1 not discovered yet", Shown(gui, "CraftTracker_Undiscovered"));
            // Two rows 32 apart take 64, less than the area's 400, so the list is stretched to
            // 400.
            Assert.Equal(400f, gui.m_recipeListRoot.rect.height);

            gui.m_recipeListSpace = 200f;
            gui.Show();
            // Two rows 200 apart fill the whole 400, and the list is expected to grow past the
            // area to 430.
            Assert.Equal(430f, gui.m_recipeListRoot.rect.height);

            gui.m_tabCraft.onClick.Invoke();
            Assert.Null(Shown(gui, "CraftTracker_Undiscovered"));
        }

        [Fact]
        public void UndiscoveredCount_CountsEachObtainableItemOfStationOnce()
        {
            AddRecipe("Stone axe");
            AddRecipe("Cake").m_enabled = false;
            Recipe pie = AddRecipe("Pie");
            pie.m_enabled = false;
            Player.m_localPlayer.CurrentSeason = new Season();
            Player.m_localPlayer.CurrentSeason.Recipes.Add(pie);
            AddRecipe("Hat").m_item = new ItemDrop("Hat", "Pack");
            AddRecipe("Kit").m_noCraftOnlyUpgrade = true;
            AddRecipe("Spear").m_craftingStation = new CraftingStation();
            AddRecipe("Nothing").m_item = null;
            InventoryGui gui = Open();
            Tab(gui).onClick.Invoke();
            // The 2 is Stone axe, counted once despite its two recipes, and Pie, which is disabled
            // but in the current season. Cake (disabled), Hat (its DLC is missing), Kit
            // (upgrade-only), Spear (another station) and Nothing (no item) are left out.
            Assert.Equal("2 not discovered yet", Shown(gui, "CraftTracker_Undiscovered"));

            DLCMan.instance.m_installedDLCs.Add("Pack");
            gui.Show();
            Assert.Equal("3 not discovered yet", Shown(gui, "CraftTracker_Undiscovered"));

            Player.m_localPlayer.m_noCostCheat = true;
            gui.Show();
            // The no-cost cheat hides the bar, and so, next, does the NoCraftDiscovery key.
            Assert.Null(Shown(gui, "CraftTracker_Undiscovered"));

            Player.m_localPlayer.m_noCostCheat = false;
            ZoneSystem.instance.m_globalKeys.Add(GlobalKeys.NoCraftDiscovery);
            gui.Show();
            Assert.Null(Shown(gui, "CraftTracker_Undiscovered"));
        }

        [Fact]
        public void Bar_FallsBackWhenTextCannotBeFormatted()
        {
            // {1} asks for a second argument when only the count is given, so the default wording
            // is expected.
            InventoryGui gui = Open("UndiscoveredText = {1} left");
            Tab(gui).onClick.Invoke();
            Assert.Equal("1 not discovered yet", Shown(gui, "CraftTracker_Undiscovered"));
        }

        [Fact]
        public void EmptyList_ShowsCongratsByUndiscoveredCount_EvenWithBarOff()
        {
            _profile.IncrementStatItemCraft("Torch");
            _profile.IncrementStatItemCraft("Hammer");
            InventoryGui gui = Open("ShowUndiscovered = false\nCongratsText = All done");
            Tab(gui).onClick.Invoke();
            // The bar is off, yet the congratulation still follows the undiscovered count, which
            // is 1 for Stone axe.
            Assert.Empty(Rows(gui));
            Assert.Null(Shown(gui, "CraftTracker_Undiscovered"));
            Assert.Equal(SoFarText, Shown(gui, "CraftTracker_Congrats"));

            Player.m_localPlayer.m_knownRecipes.Add("Stone axe");
            _profile.IncrementStatItemCraft("Stone axe");
            gui.Show();
            Assert.Equal("All done", Shown(gui, "CraftTracker_Congrats"));

            gui.m_tabCraft.onClick.Invoke();
            Assert.Null(Shown(gui, "CraftTracker_Congrats"));
        }

        [Fact]
        public void Craft_RefreshesNewTabOnNextUpdate()
        {
            InventoryGui gui = Open();
            Tab(gui).onClick.Invoke();
            _profile.IncrementStatItemCraft("Torch");
            // Until the next Update, a craft leaves the rows as they were.
            Assert.Equal(new[] { "Torch", "Hammer" }, Rows(gui));
            gui.Update();
            Assert.Equal(new[] { "Hammer" }, Rows(gui));
        }

        [Fact]
        public void CraftWhileHiddenOrOnOtherTab_DoesNotRefreshLater()
        {
            InventoryGui gui = Open();
            Tab(gui).onClick.Invoke();
            gui.Hide();
            _profile.IncrementStatItemCraft("Torch");
            gui.Update();
            Assert.Equal(new[] { "Torch", "Hammer" }, Rows(gui));
            gui.Show();
            TMP_Text row = gui.m_recipeListRoot.GetComponentInChildren<TMP_Text>(false);
            gui.Update();
            // Show rebuilt the rows, and the next Update keeps the same row object, so the hidden
            // craft left no refresh pending.
            Assert.Same(row, gui.m_recipeListRoot.GetComponentInChildren<TMP_Text>(false));

            gui.m_tabCraft.onClick.Invoke();
            _profile.IncrementStatItemCraft("Club");
            gui.Update();
            Tab(gui).onClick.Invoke();
            row = gui.m_recipeListRoot.GetComponentInChildren<TMP_Text>(false);
            gui.Update();
            // A craft made on the Craft tab causes no rebuild after switching back, since the
            // click has already rebuilt the list.
            Assert.Same(row, gui.m_recipeListRoot.GetComponentInChildren<TMP_Text>(false));
        }

        private static Recipe AddRecipe(string name)
        {
            Recipe recipe = new Recipe { m_item = new ItemDrop(name), m_craftingStation = Player.m_localPlayer.m_currentStation };
            ObjectDB.instance.m_recipes.Add(recipe);
            return recipe;
        }

        // Loads the plug-in with these lines in its config file, then wakes and shows the window.
        private InventoryGui Open(string settings = "")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            File.WriteAllText(ConfigPath, "[General]\n" + settings);
            _plugin = new GameObject("BepInEx_Manager").AddComponent<CraftTrackerPlugin>();
            InventoryGui gui = new GameObject("InventoryGui").AddComponent<InventoryGui>();
            gui.Show();
            return gui;
        }

        private static Button Tab(InventoryGui gui)
        {
            // Includes inactive objects, so a hidden new tab is still found.
            return gui.m_tabCraft.transform.parent.GetComponentsInChildren<Button>(true).SingleOrDefault(b => b.name == "CraftTracker_NotCraftedTab");
        }

        private static string[] Rows(InventoryGui gui)
        {
            // Only active rows still under the list; rows a rebuild detached are not found.
            return gui.m_recipeListRoot.GetComponentsInChildren<TMP_Text>(false).Select(t => t.text).ToArray();
        }

        // The text of the named object in the list area, or null while it is hidden.
        private static string Shown(InventoryGui gui, string name)
        {
            // Searches the list area, matching the bar and the congratulation by their own name or
            // by their parent's name.
            return gui.m_recipeListRoot.parent.GetComponentsInChildren<TMP_Text>(false)
                .SingleOrDefault(t => t.name == name || t.transform.parent.name == name)?.text;
        }
    }
}

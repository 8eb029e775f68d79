// Does the mod loader's and the game's part over the stand-ins in stubs/: loads the plug-in, sets up
// a small world at a workbench, opens the crafting window on the new tab and prints what it shows,
// crafting an item between prints. Settings come from BepInEx/config/com.prirotra.crafttracker.cfg
// under the working folder when it is there.
using System;
using System.Linq;
using CraftTracker;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The loader's part.
CraftTrackerPlugin plugin = new GameObject("BepInEx_Manager").AddComponent<CraftTrackerPlugin>();

// The game's part: the world, then the window.
CraftingStation workbench = new CraftingStation();
Player.m_localPlayer = new Player { m_currentStation = workbench };
ObjectDB.instance = new ObjectDB();
foreach (string name in new[] { "Club", "Torch", "Hammer", "Repair kit", "Stone axe" })
{
    ObjectDB.instance.m_recipes.Add(new Recipe { m_item = new ItemDrop(name), m_craftingStation = workbench, m_noCraftOnlyUpgrade = name == "Repair kit" });
}
Player.m_localPlayer.m_knownRecipes.UnionWith(new[] { "Club", "Torch", "Hammer", "Repair kit" });
PlayerProfile profile = new PlayerProfile();
Game.instance = new Game { m_playerProfile = profile };
profile.IncrementStatItemCraft("Club");

InventoryGui gui = new GameObject("InventoryGui").AddComponent<InventoryGui>();
gui.Show();
Transform tabRow = gui.m_tabCraft.transform.parent;
tabRow.GetComponentsInChildren<Button>(false).Single(tab => tab.name == "CraftTracker_NotCraftedTab").onClick.Invoke();
Print("On the new tab");

profile.IncrementStatItemCraft("Torch");
gui.Update();
Print("After crafting a torch");

profile.IncrementStatItemCraft("Hammer");
gui.Update();
Print("After crafting a hammer");

UnityEngine.Object.Destroy(plugin);

// Shown tabs, then the texts shown in the list area: recipe rows, the bar and the message.
void Print(string title)
{
    Console.WriteLine(title + ":");
    foreach (Button tab in tabRow.GetComponentsInChildren<Button>(false))
    {
        Console.WriteLine($"  tab {tab.GetComponentInChildren<TMP_Text>(true).text}{(tab.interactable ? "" : " (selected)")}");
    }
    foreach (TMP_Text text in gui.m_recipeListRoot.parent.GetComponentsInChildren<TMP_Text>(false))
    {
        Console.WriteLine($"  {text.transform.parent.name}/{text.name}: {text.text}");
    }
}

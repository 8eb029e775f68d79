// Stand-in for the game's own classes that the plug-in touches: the crafting window (InventoryGui)
// with its tabs and recipe list, and the data it reads (recipes, the local player, the profile's
// craft counts, world keys and DLCs). Plain data and the window's tab and list rules only; nothing
// is drawn, saved or loaded. The example and the tests set up the world through the public fields.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryGui : MonoBehaviour
{
    private static InventoryGui instance;

    // Read when a window wakes: true gives its tab row a layout group.
    public static bool s_layoutTabRow;

    public Button m_tabCraft;
    public Button m_tabUpgrade;
    public RectTransform m_recipeListRoot;
    public GameObject[] m_uiGroups;
    public float m_recipeListSpace = 32f;
    public int m_activeGroup;
    private bool m_visible;

    public void Awake()
    {
        instance = this;
        RectTransform tabs = CreateRect("Tabs", transform);
        if (s_layoutTabRow)
        {
            tabs.gameObject.AddComponent<LayoutGroup>();
        }
        m_tabCraft = CreateTab(tabs, "Craft", 100f, OnTabCraftPressed);
        m_tabUpgrade = CreateTab(tabs, "Upgrade", 250f, OnTabUpgradePressed);
        m_tabCraft.interactable = false;

        RectTransform listArea = CreateRect("RecipeListArea", transform);
        listArea.sizeDelta = new Vector2(300f, 400f);
        m_recipeListRoot = CreateRect("RecipeList", listArea);
        m_uiGroups = Enumerable.Range(0, 4).Select(i => new GameObject("UIGroup" + i)).ToArray();
    }

    public void Show()
    {
        m_visible = true;
        UpdateCraftingPanel(false);
    }

    public void Hide()
    {
        m_visible = false;
    }

    public static bool IsVisible() => instance != null && instance.m_visible;

    public void OnTabCraftPressed()
    {
        SelectTab(true);
    }

    public void OnTabUpgradePressed()
    {
        SelectTab(false);
    }

    // The selected tab is the one that cannot be clicked.
    public bool InCraftTab() => !m_tabCraft.interactable;

    public void SetActiveGroup(int index, bool playSound)
    {
        m_activeGroup = index;
    }

    // Craft shows at a station and Upgrade at one that can upgrade; away from a station the window
    // is on the Craft tab. The Upgrade tab lists nothing, as the player carries no items here.
    public void UpdateCraftingPanel(bool focusView)
    {
        Player player = Player.m_localPlayer;
        CraftingStation station = player.m_currentStation;
        m_tabCraft.gameObject.SetActive(station != null);
        m_tabUpgrade.gameObject.SetActive(station != null && station.m_canUpgrade);
        if (station == null)
        {
            m_tabCraft.interactable = false;
            m_tabUpgrade.interactable = true;
        }

        UpdateRecipeList(InCraftTab()
            ? ObjectDB.instance.m_recipes.Where(r => r.m_enabled && r.m_item != null &&
                player.IsRecipeKnown(r.m_item.m_itemData.m_shared.m_name) && player.RequiredCraftingStation(r, 1, false)).ToList()
            : new List<Recipe>());
    }

    // One row per recipe, m_recipeListSpace apart; the list is at least as tall as its area.
    public void UpdateRecipeList(List<Recipe> recipes)
    {
        foreach (Transform row in m_recipeListRoot.children.ToList())
        {
            row.SetParent(null, false);
        }
        for (int i = 0; i < recipes.Count; i++)
        {
            RectTransform row = CreateRect("Recipe", m_recipeListRoot);
            row.anchoredPosition = new Vector2(0f, -i * m_recipeListSpace);
            row.gameObject.AddComponent<TextMeshProUGUI>().text = recipes[i].m_item.m_itemData.m_shared.m_name;
        }
        float areaHeight = ((RectTransform)m_recipeListRoot.parent).rect.height;
        m_recipeListRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Math.Max(areaHeight, recipes.Count * m_recipeListSpace));
    }

    public void Update()
    {
    }

    private void SelectTab(bool craft)
    {
        m_tabCraft.interactable = !craft;
        m_tabUpgrade.interactable = craft;
        UpdateCraftingPanel(false);
    }

    private static RectTransform CreateRect(string name, Transform parent)
    {
        RectTransform rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rect.SetParent(parent, false);
        return rect;
    }

    private static Button CreateTab(Transform row, string label, float x, Action onClick)
    {
        RectTransform tab = CreateRect(label, row);
        tab.anchoredPosition = new Vector2(x, 0f);
        CreateRect("Text", tab).gameObject.AddComponent<TextMeshProUGUI>().text = label.ToUpperInvariant();
        Button button = tab.gameObject.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }
}

public class CraftingStation
{
    public bool m_canUpgrade = true;
}

public class ItemDrop
{
    public readonly ItemData m_itemData = new ItemData();

    public ItemDrop(string name, string dlc = "")
    {
        m_itemData.m_shared.m_name = name;
        m_itemData.m_shared.m_dlc = dlc;
    }

    public class ItemData
    {
        public readonly SharedData m_shared = new SharedData();

        public class SharedData
        {
            public string m_name;
            public string m_dlc;
        }
    }
}

public class Recipe
{
    public ItemDrop m_item;
    public CraftingStation m_craftingStation;
    public bool m_enabled = true;
    public bool m_noCraftOnlyUpgrade;
}

public class ObjectDB
{
    public static ObjectDB instance;

    public readonly List<Recipe> m_recipes = new List<Recipe>();
}

// A season of the game's calendar, with the recipes it enables.
public class Season
{
    public readonly List<Recipe> Recipes = new List<Recipe>();
}

public class Player
{
    public static Player m_localPlayer;

    public CraftingStation m_currentStation;
    public readonly HashSet<string> m_knownRecipes = new HashSet<string>();
    public bool m_noCostCheat;
    public Season CurrentSeason;

    public bool IsRecipeKnown(string name) => m_knownRecipes.Contains(name);

    // Whether the recipe is made at the station in use; hand recipes have none.
    public bool RequiredCraftingStation(Recipe recipe, int qualityLevel, bool checkLevel) => recipe.m_craftingStation == m_currentStation;

    public bool NoCostCheat() => m_noCostCheat;
}

public class Game
{
    public static Game instance;

    public PlayerProfile m_playerProfile;

    public PlayerProfile GetPlayerProfile() => m_playerProfile;
}

public class PlayerProfile
{
    public readonly List<PlayerStats> m_playerStats = new List<PlayerStats> { new PlayerStats() };

    // The game's call each time an item is crafted.
    public void IncrementStatItemCraft(string itemName)
    {
        Dictionary<string, float> stats = m_playerStats[0].m_itemCraftStats;
        stats.TryGetValue(itemName, out float count);
        stats[itemName] = count + 1f;
    }
}

public class PlayerStats
{
    public readonly Dictionary<string, float> m_itemCraftStats = new Dictionary<string, float>();
}

public enum GlobalKeys { NoCraftDiscovery }

public class ZoneSystem
{
    public static ZoneSystem instance;

    public readonly HashSet<GlobalKeys> m_globalKeys = new HashSet<GlobalKeys>();

    public bool GetGlobalKey(GlobalKeys key) => m_globalKeys.Contains(key);
}

public class DLCMan
{
    public static DLCMan instance;

    public readonly HashSet<string> m_installedDLCs = new HashSet<string>();

    public bool IsDLCInstalled(string name) => m_installedDLCs.Contains(name);
}

using System.Collections.Generic;

namespace CraftTracker
{
    // Shared by the crafting patches (filtering and the undiscovered counter).
    internal static class CraftedItems
    {
        // A recipe counts as crafted as soon as its item has been crafted at least once.
        public static bool IsCrafted(Recipe recipe)
        {
            // Outside a running game there is no profile, and every recipe then counts as not
            // crafted.
            PlayerProfile profile = Game.instance != null ? Game.instance.GetPlayerProfile() : null;
            if (profile == null)
            {
                return false;
            }

            // Only the first stats entry is read; a stored count of zero is treated the same as a
            // missing one.
            return profile.m_playerStats[0].m_itemCraftStats.TryGetValue(NameOf(recipe), out float count) && count > 0f;
        }

        // Same key the vanilla Player.IsRecipeKnown uses for the learned-recipe list.
        public static string NameOf(Recipe recipe)
        {
            return recipe.m_item.m_itemData.m_shared.m_name;
        }

        // How many recipes available at the player's current crafting station are still
        // unknown to them.
        public static int CountUndiscovered(Player player)
        {
            // With the no-cost cheat or the no-discovery world key every recipe is usable anyway,
            // so nothing is reported as undiscovered.
            if (player == null || ObjectDB.instance == null || player.NoCostCheat() ||
                (ZoneSystem.instance != null && ZoneSystem.instance.GetGlobalKey(GlobalKeys.NoCraftDiscovery)))
            {
                return 0;
            }

            // A set, because several recipes can produce the same item and must count once; the
            // count is of item names, not of recipes.
            HashSet<string> undiscovered = new HashSet<string>();
            foreach (Recipe recipe in ObjectDB.instance.m_recipes)
            {
                bool isSeasonRecipe = player.CurrentSeason != null && player.CurrentSeason.Recipes.Contains(recipe);
                // Season recipes are counted even while disabled, as long as the current season
                // lists them.
                if (!recipe.m_enabled && !isSeasonRecipe)
                {
                    continue;
                }
                if (recipe.m_item == null || recipe.m_noCraftOnlyUpgrade)
                {
                    continue;
                }

                string itemName = NameOf(recipe);

                // A DLC exclusive recipe of a DLC that is not installed is not obtainable at all.
                string dlc = recipe.m_item.m_itemData.m_shared.m_dlc;
                if (!string.IsNullOrEmpty(dlc) && !DLCMan.instance.IsDLCInstalled(dlc))
                {
                    continue;
                }

                // Only recipes the current station can make are counted, whatever its level.
                if (player.IsRecipeKnown(itemName) || !player.RequiredCraftingStation(recipe, 1, false))
                {
                    continue;
                }

                undiscovered.Add(itemName);
            }

            return undiscovered.Count;
        }
    }
}

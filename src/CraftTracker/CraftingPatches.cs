using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CraftTracker
{
    // The "not crafted" crafting tab, UI group 3. It re-uses the crafting recipe list with a
    // filtered recipe set.
    [HarmonyPatch(typeof(InventoryGui))]
    internal static class CraftingPatches
    {
        /// <summary>
        /// Index into InventoryGui.m_uiGroups; it is only switched to when the array is long
        /// enough.
        /// </summary>
        private const int CraftingGroup = 3;

        /// <summary>
        /// Called by reflection; the false argument is passed as the method's single parameter.
        /// </summary>
        private static readonly MethodInfo UpdateCraftingPanelMethod =
            AccessTools.Method(typeof(InventoryGui), nameof(InventoryGui.UpdateCraftingPanel));

        private static readonly MethodInfo SetActiveGroupMethod =
            AccessTools.Method(typeof(InventoryGui), nameof(InventoryGui.SetActiveGroup), new[] { typeof(int), typeof(bool) });

        /// <summary>
        /// Static state is rebuilt by Awake_Postfix each time a new InventoryGui wakes, so it
        /// refers to the latest window only.
        /// </summary>
        private static Button s_tab;
        private static StatusOverlay s_overlay;

        // True while the new tab is showing.
        private static bool s_active;

        // Set by the "item crafted" patch, acted on in Update.
        private static bool s_refreshPending;

        // Without a layout group on the tab row, the new tab is positioned by hand.
        private static bool s_manualLayout;
        private static Vector2 s_slotAfterUpgrade;
        private static Vector2 s_slotUpgrade;

        [HarmonyPatch(nameof(InventoryGui.Awake))]
        [HarmonyPostfix]
        private static void Awake_Postfix(InventoryGui __instance)
        {
            // A fresh window starts on the vanilla tabs, with no refresh left over from an earlier
            // one.
            s_active = false;
            s_refreshPending = false;

            // The new tab button goes in the slot right after the Upgrade tab.
            RectTransform craftingButton = (RectTransform)__instance.m_tabCraft.transform;
            RectTransform upgradeButton = (RectTransform)__instance.m_tabUpgrade.transform;

            // The custom button is a clone of the Upgrade tab, same visual components as the
            // vanilla tabs.
            RectTransform tab = Object.Instantiate(upgradeButton, upgradeButton.parent);
            tab.name = "CraftTracker_NotCraftedTab";
            tab.SetSiblingIndex(upgradeButton.GetSiblingIndex() + 1);

            s_manualLayout = upgradeButton.parent.GetComponent<LayoutGroup>() == null;
            s_slotUpgrade = upgradeButton.anchoredPosition;
            // One tab step further along the row. For example, Craft at x=100 and Upgrade at x=250
            // give x=400.
            s_slotAfterUpgrade = upgradeButton.anchoredPosition + (upgradeButton.anchoredPosition - craftingButton.anchoredPosition);
            if (s_manualLayout)
            {
                tab.anchoredPosition = s_slotAfterUpgrade;
            }

            foreach (TMP_Text label in tab.GetComponentsInChildren<TMP_Text>(includeInactive: true))
            {
                // The label is set once here, which is why a changed TabName needs a restart.
                label.text = CraftTrackerPlugin.TabName.Value.ToUpperInvariant();
            }

            s_tab = tab.GetComponent<Button>();
            // Replaced rather than added to, so the click listeners copied from the Upgrade tab do
            // not fire too.
            s_tab.onClick = new Button.ButtonClickedEvent();
            s_tab.onClick.AddListener(() => OnNotCraftedPressed(__instance));
            s_tab.interactable = true;

            // Sibling of the recipe list root: a child of it would be cleared with the recipes.
            s_overlay = new StatusOverlay((RectTransform)__instance.m_recipeListRoot.parent, __instance.m_tabCraft.GetComponentInChildren<TMP_Text>(true));
        }

        private static void OnNotCraftedPressed(InventoryGui gui)
        {
            // Set before the refresh so that the InCraftTab and UpdateRecipeList patches already
            // see the new tab.
            s_active = true;
            if (gui.m_uiGroups.Length > CraftingGroup)
            {
                SetActiveGroupMethod?.Invoke(gui, new object[] { CraftingGroup, true });
            }

            UpdateCraftingPanel(gui);
        }

        private static void UpdateCraftingPanel(InventoryGui gui)
        {
            UpdateCraftingPanelMethod.Invoke(gui, new object[] { false });
        }

        private static bool IsActive(InventoryGui gui)
        {
            // A hidden crafting tab means no station is in use, so the new tab counts as inactive
            // even if the flag is still set.
            return s_active && gui.m_tabCraft.gameObject.activeSelf;
        }

        // The crafting and upgrade tabs leave the new tab.
        [HarmonyPatch(nameof(InventoryGui.OnTabCraftPressed))]
        [HarmonyPrefix]
        private static void OnTabCraftPressed_Prefix()
        {
            s_active = false;
        }

        [HarmonyPatch(nameof(InventoryGui.OnTabUpgradePressed))]
        [HarmonyPrefix]
        private static void OnTabUpgradePressed_Prefix()
        {
            s_active = false;
        }

        // Makes the window's refresh paths update the panel for the new tab.
        [HarmonyPatch(nameof(InventoryGui.InCraftTab))]
        [HarmonyPostfix]
        private static void InCraftTab_Postfix(InventoryGui __instance, ref bool __result)
        {
            // Only forces true; it never turns the vanilla result off.
            if (IsActive(__instance))
            {
                __result = true;
            }
        }

        [HarmonyPatch(nameof(InventoryGui.UpdateCraftingPanel))]
        [HarmonyPostfix]
        private static void UpdateCraftingPanel_Postfix(InventoryGui __instance)
        {
            if (s_tab == null)
            {
                return;
            }

            // Mirror the availability of the crafting tab.
            bool visible = __instance.m_tabCraft.gameObject.activeSelf;
            s_tab.gameObject.SetActive(visible);
            if (!visible)
            {
                s_active = false;
            }

            if (s_manualLayout)
            {
                // The new tab takes the Upgrade tab's slot while that one is hidden.
                s_tab.transform.GetComponent<RectTransform>().anchoredPosition = __instance.m_tabUpgrade.gameObject.activeSelf
                    ? s_slotAfterUpgrade
                    : s_slotUpgrade;
            }

            if (s_active)
            {
                // InCraftTab reports true for the new tab, which would leave the vanilla tab
                // buttons disabled.
                __instance.m_tabCraft.interactable = true;
                __instance.m_tabUpgrade.interactable = true;
            }

            // The active tab is shown as selected by being non-interactable, like the vanilla
            // tabs.
            s_tab.interactable = !s_active;
        }

        // Removes upgrade-only and already crafted recipes from the list of the new tab.
        [HarmonyPatch(nameof(InventoryGui.UpdateRecipeList))]
        [HarmonyPrefix]
        private static void UpdateRecipeList_Prefix(InventoryGui __instance, List<Recipe> recipes)
        {
            if (IsActive(__instance))
            {
                // The list passed in is changed in place before the vanilla code builds the rows
                // from it.
                recipes.RemoveAll(r => r.m_noCraftOnlyUpgrade || CraftedItems.IsCrafted(r));
            }
        }

        [HarmonyPatch(nameof(InventoryGui.UpdateRecipeList))]
        [HarmonyPostfix]
        private static void UpdateRecipeList_Postfix(InventoryGui __instance, List<Recipe> recipes)
        {
            if (s_overlay == null)
            {
                return;
            }

            if (!IsActive(__instance))
            {
                // Hidden on the vanilla tabs because the overlay shares the list's parent with
                // them.
                s_overlay.Hide();
                return;
            }

            int undiscovered = CraftedItems.CountUndiscovered(Player.m_localPlayer);
            // With the indicator turned off the bar stays hidden, but the undiscovered count still
            // picks the congratulation text.
            s_overlay.ShowUndiscovered(CraftTrackerPlugin.ShowUndiscovered.Value ? undiscovered : 0);
            // The message only shows when the filtered list is empty; which one depends on whether
            // anything is still undiscovered.
            s_overlay.ShowCongrats(recipes.Count > 0 ? null : (undiscovered == 0 ? CraftTrackerPlugin.CongratsText.Value : CraftTrackerPlugin.CongratsSoFarText.Value));

            // The bar sits at the bottom of the list, so the list is stretched downward to keep
            // the last row clear of it.
            if (s_overlay.BarVisible)
            {
                RectTransform root = __instance.m_recipeListRoot;
                // For example, 12 rows with 64 spacing plus the 30 bar need 798 units. The list
                // only grows here and is never shrunk.
                float needed = recipes.Count * __instance.m_recipeListSpace + StatusOverlay.BarHeight;
                if (needed > root.rect.height)
                {
                    root.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, needed);
                }
            }
        }

        // Refreshes the open new tab after an item has been crafted.
        [HarmonyPatch(nameof(InventoryGui.Update))]
        [HarmonyPostfix]
        private static void Update_Postfix(InventoryGui __instance)
        {
            if (!s_refreshPending)
            {
                return;
            }

            // Cleared even when the tab is not shown, so a craft made on another tab does not
            // refresh it later.
            s_refreshPending = false;
            if (IsActive(__instance) && InventoryGui.IsVisible())
            {
                UpdateCraftingPanel(__instance);
            }
        }

        internal static void RequestRefresh()
        {
            s_refreshPending = true;
        }
    }

    // Requests a refresh whenever an item craft is counted in the profile.
    [HarmonyPatch(typeof(PlayerProfile), nameof(PlayerProfile.IncrementStatItemCraft))]
    internal static class ItemCraftedPatch
    {
        /// <summary>
        /// Only flags the refresh, and the panel is rebuilt on the next InventoryGui.Update.
        /// </summary>
        private static void Postfix()
        {
            CraftingPatches.RequestRefresh();
        }
    }
}

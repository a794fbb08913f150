/*
 * Builds a fixed list of debug cheats in Awake and draws them on every GUI pass as a column from
 * the top left corner. Each cheat pairs a title with an Action inside a CheatItem, and the actions
 * look up Player or Spawner only when they run, doing nothing when neither exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cheat menu of debug builds, on the object CheatButton names "CheatMenu": while enabled it draws a column of
/// cheat buttons (CheatItem) over the game, the first of which closes it.
/// </summary>
public class CheatMenu : MonoBehaviour
{
    private const float MARGIN = 10.0f;
    private const float SPACING = 4.0f;
    private const int COINS_CHEAT_AMOUNT = 1000;
    private const int GRABS_CHEAT_AMOUNT = 50;
    private const float XP_CHEAT_AMOUNT = 100.0f;

    private readonly List<CheatItem> m_cheat_items = new List<CheatItem>();

    void Awake()
    {
        // Disabling the component stops Unity calling OnGUI, which hides the menu; the list order
        // is the draw order, so Close stays at the top.
        add_cheat("Close", () => enabled = false);
        // Titles are built from the constants, e.g. "+1000 Coins", so the label always matches the
        // amount given.
        add_cheat("+" + COINS_CHEAT_AMOUNT + " Coins", () => {
            Player player = Player.get_instance();
            if (player)
            {
                player.change_current_bonus_currency(COINS_CHEAT_AMOUNT, false, true, "Cheat");
            }
        });
        add_cheat("+" + GRABS_CHEAT_AMOUNT + " Grabs", () => {
            Player player = Player.get_instance();
            if (player)
            {
                player.increment_current_consumable(GRABS_CHEAT_AMOUNT, false, "Cheat");
            }
        });
        add_cheat("+" + XP_CHEAT_AMOUNT + " XP", () => {
            Player player = Player.get_instance();
            if (player)
            {
                player.gain_xp(XP_CHEAT_AMOUNT, false, "Cheat");
            }
        });
        // These go through spawn_random_item_of_type, which ignores the machine's limits.
        add_cheat("Spawn Coin", () => spawn(ItemBase.ItemType.ITEM_COIN));
        add_cheat("Spawn Prize", () => spawn(ItemBase.ItemType.ITEM_PRIZE));
        add_cheat("Spawn Gem", () => spawn(ItemBase.ItemType.ITEM_SPECIAL_ITEM));
        add_cheat("Spawn Puzzle Piece", () => spawn(ItemBase.ItemType.ITEM_PUZZLE));
        add_cheat("Clear Machine", () => {
            Spawner spawner = Spawner.get_instance();
            if (spawner)
            {
                spawner.destroy_all(true, true, true, true);
            }
        });
    }

    private void add_cheat(string title, Action cheat)
    {
        CheatItem cheat_item = new CheatItem();
        cheat_item.init(title, cheat);
        m_cheat_items.Add(cheat_item);
    }

    private void spawn(ItemBase.ItemType item_type)
    {
        Spawner spawner = Spawner.get_instance();
        if (spawner)
        {
            spawner.spawn_random_item_of_type(item_type);
        }
    }

    /// <summary>
    /// Each item is drawn below the one before: y starts at 10 and grows by the item's height plus
    /// 4, so items 20 high are drawn at 10, 34 and 58.
    /// </summary>
    void OnGUI()
    {
        Vector2 position = new Vector2(MARGIN, MARGIN);
        foreach (CheatItem cheat_item in m_cheat_items)
        {
            cheat_item.on_gui(position);
            position.y += cheat_item.get_height() + SPACING;
        }
    }
}

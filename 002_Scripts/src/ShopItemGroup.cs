/*
 * Keeps a static registry of groups keyed by integer id, each holding ShopItemUnlocked entries
 * plus an optional default, so that one item can clear the active flag on its siblings and another
 * can restore the default.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopItemGroup
{
    /// <summary>
    /// Shared by all groups and filled only through the constructor; add_to_group and get_group
    /// search it linearly, so each id resolves to the first group created for it.
    /// </summary>
    private static List<ShopItemGroup> s_groups = new List<ShopItemGroup>();

    private int m_group_id;
    private ShopItemUnlocked m_default_item;
    private List<ShopItemUnlocked> m_shop_items = new List<ShopItemUnlocked>();

    private ShopItemGroup(int id)
    {
        m_group_id = id;
        s_groups.Add(this);
    }

    ~ShopItemGroup()
    {
        s_groups.Remove(this);
    }

    /// <summary>
    /// Returns the existing group for the id or creates one, then appends the item; there is no
    /// duplicate check, so adding the same item twice lists it twice.
    /// </summary>
    public static ShopItemGroup add_to_group(ShopItemUnlocked shop_item, int group_id)
    {
        ShopItemGroup group = null;
        foreach(ShopItemGroup g in s_groups)
        {
            if (g.m_group_id == group_id)
            {
                group = g;
                break;
            }
        }
        if (group == null)
        {
            group = new ShopItemGroup(group_id);
        }
        group.add_shop_item(shop_item);
        return group;
    }

    public static ShopItemGroup get_group(int group_id)
    {
        foreach(ShopItemGroup group in s_groups)
        {
            if(group.m_group_id == group_id)
            {
                return group;
            }
        }
        return null;
    }

    public void add_shop_item(ShopItemUnlocked shop_item)
    {
        m_shop_items.Add(shop_item);
    }

    public void remove_shop_item(ShopItemUnlocked shop_item)
    {
        // Contains then Remove drops only the first occurrence of a duplicated item.
        if (m_shop_items.Contains(shop_item))
        {
            m_shop_items.Remove(shop_item);
        }
    }

    public void deactivate_all()
    {
        foreach (ShopItemUnlocked item in m_shop_items)
        {
            item.set_is_active(false);
        }
    }

    public void deactivate_all_but(ShopItemUnlocked shop_item)
    {
        foreach(ShopItemUnlocked item in m_shop_items)
        {
            if(item != shop_item)
            {
                item.set_is_active(false);
            }
        }
    }

    public void set_default(ShopItemUnlocked default_item)
    {
        m_default_item = default_item;
    }

    public void activate_default()
    {
        if(m_default_item)
        {
            m_default_item.set_is_active(true);
        }
    }

    public static void empty_static_variables() 
    {
        s_groups.Clear();
    }
}

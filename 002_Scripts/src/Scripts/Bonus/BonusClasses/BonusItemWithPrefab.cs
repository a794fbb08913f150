/*
 * Stores prefabs for a bonus, each tagged with a type such as bomb or multi-claw, and creates
 * instances of them on request by position, by type or all at once. Every call clones with
 * Object.Instantiate, so repeated calls produce new objects each time. The caller owns what it
 * gets back. Entries without a prefab are skipped: single lookups then return null, and the
 * all-objects call leaves a null slot at that index.
 */
using UnityEngine;

public class BonusItemWithPrefab : BonusItem
{
    public enum BonusPrefabTypes
    {
        BP_BOMB,
        BP_MULTICLAW,

        BP_SIZE
    };

    [System.Serializable]
    private class BonusPrefabContainer
    {
        public BonusPrefabTypes m_type;
        public GameObject m_prefab;
    }

    [SerializeField]
    private BonusPrefabContainer[] m_bonus_prefabs = new BonusPrefabContainer[1];

    public GameObject instantiate_first_object()
    {
        if (m_bonus_prefabs.Length > 0 && m_bonus_prefabs[0].m_prefab)
        {
            return (GameObject)Object.Instantiate(m_bonus_prefabs[0].m_prefab);
        }

        return null;
    }

    public GameObject instantiate_object(int index)
    {
        if (m_bonus_prefabs.Length > index && m_bonus_prefabs[index].m_prefab)
        {
            return (GameObject)Object.Instantiate(m_bonus_prefabs[index].m_prefab);
        }

        return null;
    }

    public GameObject instantiate_object(BonusPrefabTypes bonus_prefab_type)
    {
        // Returns a clone of the first entry of that type that has a prefab; later entries of the
        // same type are not used here.
        foreach (BonusPrefabContainer prefab in m_bonus_prefabs)
        {
            if (prefab.m_type == bonus_prefab_type && prefab.m_prefab)
            {
                return (GameObject)Object.Instantiate(prefab.m_prefab);
            }
        }

        return null;
    }

    public GameObject[] instantiate_all_objects()
    {
        // The result is aligned by index with m_bonus_prefabs. An empty array returns null.
        if (m_bonus_prefabs.Length > 0)
        {
            GameObject[] game_objects = new GameObject[m_bonus_prefabs.Length];

            for (int i = 0; i < m_bonus_prefabs.Length; ++i)
            {
                if (m_bonus_prefabs[i].m_prefab)
                {
                    game_objects[i] = (GameObject)Object.Instantiate(m_bonus_prefabs[i].m_prefab);
                }
            }

            return game_objects;
        }

        return null;
    }

    public GameObject[] instantiate_all_objects_with_type(BonusPrefabTypes bonus_prefab_type)
    {
        if (m_bonus_prefabs.Length > 0)
        {
            // Counts the matches first so the result can be sized exactly, then a second pass
            // fills it. Example: types Bomb, MultiClaw, Bomb without a prefab, Bomb give a
            // two-element array cloned from the first and last entries.
            int m_num_prefabs = 0;
            for (int i = 0; i < m_bonus_prefabs.Length; ++i)
            {
                if (m_bonus_prefabs[i].m_type == bonus_prefab_type && m_bonus_prefabs[i].m_prefab)
                {
                    ++m_num_prefabs;
                }
            }

            GameObject[] game_objects = new GameObject[m_num_prefabs];

            for (int src_prefab_index = 0, dest_prefab_index = 0; src_prefab_index < m_bonus_prefabs.Length && dest_prefab_index < m_num_prefabs; ++src_prefab_index)
            {
                if (m_bonus_prefabs[src_prefab_index].m_type == bonus_prefab_type &&
                    m_bonus_prefabs[src_prefab_index].m_prefab)
                {
                    game_objects[dest_prefab_index] = (GameObject)
                                        Object.Instantiate(m_bonus_prefabs[src_prefab_index].m_prefab);
                    ++dest_prefab_index;
                }
            }

            return game_objects;
        }

        return null;
    }
}

/*
 * Attaches scene GameObjects to a bonus, each tagged with a role such as magnet hit box, laser or
 * destination. Callers can get them by position, by role or all at once. Each lookup returns null
 * when nothing matches.
 */
using UnityEngine;

public class BonusItemWithGameObject : BonusItem
{
    public enum BonusGameObjectTypes
    {
        BP_MAGNET_HIT_BOX,
        BP_LASER,
        BP_DESTINATION,

        BP_SIZE
    };

    [System.Serializable]
    private class BonusGameObjectContainer
    {
        public GameObject m_game_object;
        public BonusGameObjectTypes m_type = BonusGameObjectTypes.BP_LASER;
    }

    [SerializeField]
    private BonusGameObjectContainer[] m_bonus_game_object = new BonusGameObjectContainer[1];

    public GameObject get_first_game_object()
    {
        if (m_bonus_game_object.Length > 0)
        {
            return m_bonus_game_object[0].m_game_object;
        }

        return null;
    }

    public GameObject get_game_object_by_index(int index)
    {
        if (m_bonus_game_object.Length > index)
        {
            return m_bonus_game_object[index].m_game_object;
        }

        return null;
    }

    public GameObject get_game_object_by_type(BonusGameObjectTypes bonus_game_object_type)
    {
        // The first entry with a matching type wins. An entry with no object assigned returns
        // null, the same as a miss.
        foreach(BonusGameObjectContainer game_object in m_bonus_game_object)
        {
            if (game_object.m_type == bonus_game_object_type)
            {
                return game_object.m_game_object;
            }
        }

        return null;
    }

    public GameObject[] get_all_game_objects()
    {
        // An empty array gives null rather than an empty result, so callers must check for null.
        if (m_bonus_game_object.Length > 0)
        {
            GameObject[] game_objects = new GameObject[m_bonus_game_object.Length];

            for (int game_object_index = 0; game_object_index < game_objects.Length; ++game_object_index)
            {
                // Keeps array order, so index i matches get_game_object_by_index(i).
                game_objects[game_object_index] = m_bonus_game_object[game_object_index].m_game_object;
            }

            return game_objects;
        }

        return null;
    }
}

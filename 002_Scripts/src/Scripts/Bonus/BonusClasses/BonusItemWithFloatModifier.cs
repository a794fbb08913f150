/*
 * Adds inspector-set float values, each tagged with a modifier type, to a bonus, and lets callers
 * look them up by position or by type. Each lookup falls back to 1.0 when nothing matches, the
 * same value a new entry starts with.
 */
using UnityEngine;

public class BonusItemWithFloatModifier : BonusItem
{
    public enum BonusFloatModifierTypes
    {
        BFM_STRONG_ARM_MULTIPLIER,
        BFM_BONUS_DURATION,
        BFM_TRACTOR_STARTING_ACCURACY,

        BFM_SIZE
    };

    [System.Serializable]
    private class FloatModifier
    {
        public BonusFloatModifierTypes m_type;
        public float m_modifier = 1.0f;
    }

    [SerializeField]
    private FloatModifier[] m_float_modifiers = new FloatModifier[1];

    public float get_first_float()
    {
        if (m_float_modifiers.Length > 0)
        {
            return m_float_modifiers[0].m_modifier;
        }

        return 1.0f;
    }

    public float get_float_by_index(int index)
    {
        if (m_float_modifiers.Length > index)
        {
            return m_float_modifiers[index].m_modifier;
        }

        return 1.0f;
    }

    public float get_float_by_type(BonusFloatModifierTypes float_modifier_type)
    {
        // When several entries share a type, the first one in array order wins.
        foreach(FloatModifier mod in m_float_modifiers)
        {
            if (mod.m_type == float_modifier_type)
            {
                return mod.m_modifier;
            }
        }

        return 1.0f;
    }
}

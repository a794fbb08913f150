/*
 * A joystick holds three ranked stats and, on init, pushes the energy regeneration value for its
 * rank into the BonusManager. Other code reads the XP rank when scaling item XP.
 */
using UnityEngine;
using System;

public class Joystick : MonoBehaviour {
    public enum StatType {
        XPIncrease,
        EnergyRegen,
        Accuracy, 
    }

    [Serializable]
    public struct Stat {
        public string Name;
        public int Rank;
        public string SpriteName;
    }

    [SerializeField] Stat m_accuracy;
    [SerializeField] Stat m_xp_increase;                //% XP increase applied to collected items
    [SerializeField] Stat m_energy_regen;               //Time it takes to Regen 1 pt of energy

    [SerializeField] GameObject m_joystick_object;
    public GameObject JoystickObject { get { return m_joystick_object; } }

    /// <summary>
    /// Nothing is applied unless both singletons exist.
    /// </summary>
    public void init() {
        BonusManager bonus_mgr = BonusManager.get_instance();
        JoystickManager joystick_mgr = JoystickManager.get_instance();
        if (bonus_mgr && joystick_mgr) {
            bonus_mgr.set_joystick_energy_regen_time(joystick_mgr.get_energy_regen_rank_value(m_energy_regen.Rank));
        }
    }

    public GameObject get_parent() {
        return transform.parent.gameObject;
    }

    public int get_accuracy_rank() {
        return m_accuracy.Rank;
    }

    public int get_xp_increase_rank() {
        return m_xp_increase.Rank;
    }

    public int get_energy_regen_rank() {
        return m_energy_regen.Rank;
    }

    /// <summary>
    /// The index follows StatType order. Any other index returns a default Stat, with null strings
    /// and rank 0.
    /// </summary>
    public Stat get_stat_info(int stat_index) {
        switch (stat_index) {
            case (int)StatType.XPIncrease:
                return m_xp_increase;
            case (int)StatType.EnergyRegen:
                return m_energy_regen;
            case (int)StatType.Accuracy:
                return m_accuracy;
        }
        return new Stat();
    }
}

/*
 * Counts uses of one configured bonus type and reports them to the base mission as progress. start
 * subscribes bonus_used_handler to either the bonus-used or the bonus-finished event of
 * BonusManager, chosen by m_increment_count_on_finish, and pause removes it from that same event.
 * The count is saved per scene.
 */
using UnityEngine;

public class BonusUsedMission : Mission {
  [SerializeField] private BonusManager.BonusTypes m_bonus_type;
  [SerializeField] private int m_num_times;
  [SerializeField] private bool m_increment_count_on_finish;

  private int m_use_count = 0;

  public override void init(int mission_id) {
    base.init(mission_id);
    if (m_num_times < 1) {
      Debug.LogError("Invalid number of times (" + m_num_times + ") set on bonus mission " + gameObject.name);
    }
  }

  public override void start(bool restart) {
    base.start(restart);
    // A restart keeps the count reached so far; only a fresh start sets it back to zero.
    if (!restart) {
      m_use_count = 0;
    }
    BonusManager bonus_mgr = BonusManager.get_instance();
    if (bonus_mgr) {
      if (m_increment_count_on_finish) {
        bonus_mgr.register_bonus_finished_using_handler(new BonusManager.BonusCallback(this.bonus_used_handler));
      } else {
        bonus_mgr.register_bonus_used_handler(new BonusManager.BonusCallback(this.bonus_used_handler));
      }
    }
  }

  public override void pause() {
    base.pause();
    BonusManager bonus_mgr = BonusManager.get_instance();
    if (bonus_mgr) {
      if (m_increment_count_on_finish) {
        bonus_mgr.unregister_bonus_finished_using_handler(new BonusManager.BonusCallback(this.bonus_used_handler));
      } else {
        bonus_mgr.unregister_bonus_used_handler(new BonusManager.BonusCallback(this.bonus_used_handler));
      }
    }
  }

  public void bonus_used_handler(BonusManager.BonusTypes type) {
    if (m_bonus_type == type) {
      m_use_count++;
      // Progress is the fraction of required uses, e.g. 2 uses of 4 gives 0.5. The count is not
      // capped here, so a fifth use gives 1.25.
      set_progress((float)m_use_count / (float)m_num_times);
    }
  }

  public override string get_descriptive_name() {
    return "BonusUsed";
  }

  public override void save_instance_data(int scene) {
    base.save_instance_data(scene);
    SaveSystem.SetInt(make_player_prefs_prefix(scene) + "use_count", m_use_count);
  }

  public override void load_instance_data(int scene) {
    base.load_instance_data(scene);
    // The stored count is clamped to 0..m_num_times, and the count already held is the fallback
    // when no value is stored.
    m_use_count = Mathf.Clamp(SaveSystem.GetInt(make_player_prefs_prefix(scene) + "use_count", m_use_count), 0, m_num_times);
  }
}

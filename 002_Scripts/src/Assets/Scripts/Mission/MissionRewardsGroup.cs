/*
 * Lays out up to three reward labels in a row centred on the group's origin, in the fixed order
 * currency, consumables, experience. init reports any unassigned label and hides all three.
 * represent_reward writes "x" plus the amount on each positive reward, shows only those, and
 * spaces them by m_rewards_spacing.
 */
using UnityEngine;

public class MissionRewardsGroup : MonoBehaviour
{
    [SerializeField]
    private TextMesh m_reward_currency_amount_text_mesh = null;
    [SerializeField]
    private TextMesh m_reward_consumable_amount_text_mesh = null;
    [SerializeField]
    private TextMesh m_reward_experience_amount_text_mesh = null;
    [SerializeField]
    private Vector2 m_rewards_spacing = Vector2.zero;

    public void init()
    {
        if (m_reward_currency_amount_text_mesh == null)
        {
            Debug.LogError("reward currency text mesh not hooked up to MissionInfoScreen!");
        }

        if (m_reward_consumable_amount_text_mesh == null)
        {
            Debug.LogError("reward consumable text mesh not hooked up to MissionInfoScreen!");
        }

        if (m_reward_experience_amount_text_mesh == null)
        {
            Debug.LogError("reward experience text mesh not hooked up to MissionInfoScreen!");
        }

        clear();
    }

    public void clear()
    {
        m_reward_currency_amount_text_mesh.gameObject.SetActive(false);
        m_reward_consumable_amount_text_mesh.gameObject.SetActive(false);
        m_reward_experience_amount_text_mesh.gameObject.SetActive(false);
    }

    /// <summary>
    /// An amount of zero or less leaves its label hidden and its text unchanged; an amount of 25
    /// shows "x25".
    /// </summary>
    public void represent_reward(int experience, int currency, int consumables)
    {
        int number_of_rewards_to_represent = 0;

        if (currency > 0)
        {
            m_reward_currency_amount_text_mesh.text = "x" + currency;
            ++number_of_rewards_to_represent;
        }

        if (consumables > 0)
        {
            m_reward_consumable_amount_text_mesh.text = "x" + consumables;
            ++number_of_rewards_to_represent;
        }

        if (experience > 0)
        {
            m_reward_experience_amount_text_mesh.text = "x" + experience;
            ++number_of_rewards_to_represent;
        }

        // The starting offset centres the row. With spacing (2, 0) and three rewards, it starts at
        // (-2, 0) and places the labels at (-2, 0), (0, 0) and (2, 0). With two it starts at (-1,
        // 0), and a single label sits at the origin. The Vector2 result widens to Vector3 with z
        // set to 0.
        Vector3 curr_reward_position = -0.5f * (number_of_rewards_to_represent - 1) * m_rewards_spacing;

        if (currency > 0)
        {
            m_reward_currency_amount_text_mesh.transform.localPosition = curr_reward_position;
            m_reward_currency_amount_text_mesh.gameObject.SetActive(true);
            // Each shown label moves the position on by one spacing step, so hidden rewards leave
            // no gap.
            curr_reward_position += (Vector3)m_rewards_spacing;
        }
        else
        {
            m_reward_currency_amount_text_mesh.gameObject.SetActive(false);
        }

        if (consumables > 0)
        {
            m_reward_consumable_amount_text_mesh.transform.localPosition = curr_reward_position;
            m_reward_consumable_amount_text_mesh.gameObject.SetActive(true);
            curr_reward_position += (Vector3)m_rewards_spacing;
        }
        else
        {
            m_reward_consumable_amount_text_mesh.gameObject.SetActive(false);
        }

        if (experience > 0)
        {
            m_reward_experience_amount_text_mesh.transform.localPosition = curr_reward_position;
            m_reward_experience_amount_text_mesh.gameObject.SetActive(true);
            curr_reward_position += (Vector3)m_rewards_spacing;
        }
        else
        {
            m_reward_experience_amount_text_mesh.gameObject.SetActive(false);
        }
    }
}

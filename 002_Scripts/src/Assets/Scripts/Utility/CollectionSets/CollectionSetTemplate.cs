/*
 * Holds the inspector-linked pieces of one collection-set display and hands them out through
 * getters that log an error when a reference is unassigned but still return it. Per-rarity lookups
 * index arrays by the rarity enum's integer value. The level lock works with Player:
 * check_level_locked takes a new level, hides the lock icon once the required level is reached,
 * and then removes itself from the player's level-gained event.
 */
using UnityEngine;

public class CollectionSetTemplate : MonoBehaviour {
	[SerializeField] private TextMesh m_name_text_mesh = null;
	[SerializeField] private TextMesh m_trade_in_rank_text_mesh = null;
	[SerializeField] private TextMesh m_trade_in_level_text_mesh = null;
	[SerializeField] private TextMesh[] m_prize_count_text_meshes = null;
	[SerializeField] private GameObject m_trade_in_icon_pos = null;
	[SerializeField] private UIBtnChangePanel m_trade_in_button = null;
	[SerializeField] private UIBtnChangePanel m_locked_trade_in_button = null;
	[SerializeField] private PrizeTradeInButton[] m_prize_trade_buttons = null;
	[SerializeField] private GameObject m_level_locked_icon = null;
	[SerializeField] private TextMesh m_level_locked_text_mesh = null;
	[SerializeField] private GameObject m_arrangement_parent = null;

	/// <summary>
	/// Shift along the arrangement parent's own x axis, applied each time the lock icon is turned
	/// on.
	/// </summary>
	const float LEVEL_LOCKED_X_OFFSET = 0.5f;

	/// <summary>
	/// Required level for this set; check_level_locked compares incoming levels against it.
	/// </summary>
	private int m_level_unlocked = 0;

	public int level_unlocked
	{
		get { return m_level_unlocked; }
		set { m_level_unlocked = value; }
	}

	public TextMesh get_name_text_mesh()
	{
		if (!m_name_text_mesh)
		{
			Debug.LogError("m_name_text_mesh not hooked up in CollectionSetTemplate.");
		}
		return m_name_text_mesh;
	}

	public TextMesh get_trade_in_rank_text_mesh()
	{
		if (!m_trade_in_rank_text_mesh)
		{
			Debug.LogError("m_trade_in_rank_text_mesh not hooked up in CollectionSetTemplate.");
		}
		return m_trade_in_rank_text_mesh;
	}

	public TextMesh get_trade_in_level_text_mesh()
	{
		if (!m_trade_in_level_text_mesh)
		{
			Debug.LogError("m_trade_in_level_text_mesh not hooked up in CollectionSetTemplate.");
		}
		return m_trade_in_level_text_mesh;
	}

	public UIBtnChangePanel get_trade_in_button()
	{
		if (!m_trade_in_button)
		{
			Debug.LogError("m_trade_in_button is not hooked up in CollectionSetTemplate.");
		}
		return m_trade_in_button;
	}

	public UIBtnChangePanel get_locked_trade_in_button()
	{
		if (!m_locked_trade_in_button)
		{
			Debug.LogError("m_locked_trade_in_button is not hooked up in CollectionSetTemplate.");
		}
		return m_locked_trade_in_button;
	}

	public TextMesh get_prize_count_text_from_rarity(CollectionSetManager.RarityTypes rarity)
	{
		if (m_prize_count_text_meshes == null || m_prize_count_text_meshes.Length == 0)
		{
			Debug.LogError("m_prize_count_text_meshes isn't set up in CollectionSetTemplate.");
			return null;
		}

		// The rarity value is used directly as the array index; values that MathHelper.within
		// rejects return null without an error log.
		if (MathHelper.within((int)rarity, 0, m_prize_count_text_meshes.Length))
		{
			return m_prize_count_text_meshes[(int)rarity];
		}
		return null;
	}

	public GameObject get_trade_in_icon_pos()
	{
		if (!m_trade_in_icon_pos)
		{
			Debug.LogError("m_trade_in_icon_pos is not hooked up in CollectionSetTemplate.");
		}
		return m_trade_in_icon_pos;
	}

	public PrizeTradeInButton get_prize_trade_in_btn_from_rarity(CollectionSetManager.RarityTypes rarity)
	{
		if (m_prize_trade_buttons == null || m_prize_trade_buttons.Length == 0)
		{
			Debug.LogError("m_prize_count_text_meshes isn't set up in CollectionSetTemplate.");
			return null;
		}

		// Same index rule as the prize-count lookup.
		if (MathHelper.within((int)rarity, 0, m_prize_trade_buttons.Length))
		{
			return m_prize_trade_buttons[(int)rarity];
		}
		return null;
	}

	public TextMesh get_level_locked_text_mesh()
	{
		if (!m_level_locked_text_mesh)
		{
			Debug.LogError("m_level_locked_text_mesh not hooked up in CollectionSetTemplate.");
		}
		return m_level_locked_text_mesh;
	}

	/// If the level locked icon is toggled on let's set up the arrangement parent
	/// position and the locked icon to the correct offset.
	public void toggle_level_locked_icon(bool on)
	{
		if (!m_arrangement_parent)
		{
			return;
		}

		if (!m_level_locked_icon)
		{
			return;
		}

		// Calling with true twice moves the parent by 1.0 in total, while false puts it back at
		// local zero rather than subtracting the offset.
		if (on)
		{
			// Use Translate here instead of transform.position so we don't have
			// to remember the initial position.
			m_arrangement_parent.transform.Translate(LEVEL_LOCKED_X_OFFSET, 0.0f, 0.0f);
		}
		else
		{
			m_arrangement_parent.transform.localPosition = Vector3.zero;
			// Sets stay_disabled on a ForceDeactivate component, if one is present, before the
			// icon is deactivated below.
			ForceDeactivate force_deactivate = m_level_locked_icon.GetComponent<ForceDeactivate>();
			if (force_deactivate)
			{
				force_deactivate.stay_disabled = true;
			}
		}

		// Applies to the icon and all its children in both branches; the early returns above leave
		// both objects untouched if either reference is missing.
		m_level_locked_icon.SetActiveRecursively(on);
	}

	public void check_level_locked(int new_level)
	{
		// The set unlocks when the required level is at or below the new level; e.g. required 5
		// with new level 5 hides the lock, while required 6 leaves it.
		if (m_level_unlocked <= new_level)
		{
			// level is unlocked, so toggle off this tacky lock
			toggle_level_locked_icon(false);

			// unsubscribe from this event
			Player player = Player.get_instance();
			if (player)
			{
				player.on_level_gained_event -= check_level_locked;
			}
		}
	}

	public GameObject get_arrangement_parent()
	{
		if (!m_arrangement_parent)
		{
			Debug.LogError("m_arrangement_parent is not hooked up in CollectionSetTemplate.");
		}
		return m_arrangement_parent;
	}
}

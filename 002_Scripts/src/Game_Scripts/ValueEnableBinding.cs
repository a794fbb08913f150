/*
 * Applies the bool state computed by ValueBoolBinding to five serialized lists. When true, it
 * enables the behaviours, turns on the colliders, renderers and UIWidgets of the show objects,
 * activates the activate objects, deactivates the deactivate objects and makes the buttons
 * available; when false, it does the reverse. Null entries are skipped, but each array itself must
 * be assigned, because every loop reads its Length.
 */
using UnityEngine;				// For MonoBehaviour.
using System.Diagnostics;		// For Conditional.

/// <summary>
/// Turns a behavior, game object, or anything else you can think of on or off 
/// </summary>
public class ValueEnableBinding : ValueBoolBinding
{
  /// <summary>
  /// behaviors to turn on and off <see cref="Behaviour"/>.
  /// </summary>
  [SerializeField]
  private Behaviour[] m_behaviors_to_enable;
  /// <summary>
  /// game objects to show <see cref="GameObject"/>.
  /// </summary>
  [SerializeField]
  private GameObject[] m_game_objects_to_show;
  /// <summary>
  /// The game objects to activate
  /// </summary>
  [SerializeField]
  private GameObject[] m_game_objects_to_activate;
  /// <summary>
  /// The game objects to deactivate
  /// </summary>
  [SerializeField]
  private GameObject[] m_game_objects_to_deactivate;
  /// <summary>
  /// The buttons to enable
  /// </summary>
  [SerializeField]
  private UIButton[] m_buttons_to_enable;
  /// <summary>
  /// Whether to reset animations on disable
  /// </summary>
  [SerializeField]
  [HideInInspector]
  private bool m_reset_animations_on_disable;

  /// <summary>
  /// validity checks
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  void validity_checks()
  {
    // The error is logged only when all five arrays fail NamedValueUtility's check, so one array
    // that passes is enough to stay silent.
    if (!NamedValueUtility.validity_check_array<Behaviour>(m_behaviors_to_enable, this) &&
        !NamedValueUtility.validity_check_array<GameObject>(m_game_objects_to_show, this) &&
        !NamedValueUtility.validity_check_array<GameObject>(m_game_objects_to_activate, this) &&
        !NamedValueUtility.validity_check_array<GameObject>(m_game_objects_to_deactivate, this) &&
        !NamedValueUtility.validity_check_array<UIButton>(m_buttons_to_enable, this))
    {
      UnityEngine.Debug.LogError("No behaviors or game objects to change!", this);
    }
  }

    /// <summary>
    /// Only forwards to ValueBoolBinding.Awake, which tries to resolve the value at once and may
    /// already call trigger_binding here, so the arrays are in use from this point.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
    }

    protected override void trigger_binding(GameObject game_object, bool enabled_status)
	{
		bool modification_made = false;
		for (int index = 0; index < m_behaviors_to_enable.Length; ++index)
		{
			Behaviour behavior = m_behaviors_to_enable[index];
			if (behavior == null)
			{
				continue;
			}
            // Reset animations before disabling.
            if (m_reset_animations_on_disable && enabled_status == false && behavior.GetType() == typeof(UnityEngine.Animation))
            {
                UnityEngine.Animation animation_behavior = (UnityEngine.Animation)behavior;
                if (animation_behavior != null)
                {
                    animation_behavior.Rewind();
                }
                // behavior is declared inside the loop body, so each delegate captures its own
                // element rather than the last one the loop visited.
                GameHelper.wait_to_call(this, delegate()
                {
                    behavior.enabled = enabled_status; 
                }, 0f);
            }
            else if (m_reset_animations_on_disable && enabled_status == false && behavior.GetType() == typeof(UISpriteAnimation))
            {
                UISpriteAnimation animation_behavior = (UISpriteAnimation)behavior;
                if (animation_behavior != null)
                {
                    animation_behavior.ResetToBeginning();
                    behavior.enabled = enabled_status;
                }
            }
            else
            {
                // Covers every enable, and every disable when resetting is off or the behaviour is
                // of another type.
                behavior.enabled = enabled_status;
            }
			
			modification_made = true;
		}
		for (int index = 0; index < m_game_objects_to_show.Length; ++index)
		{
			if (m_game_objects_to_show[index] == null)
			{
				continue;
			}
			// Only components on the object itself are toggled, not those on its children, and the
			// GameObject stays active. For example, false hides a sprite while its scripts keep
			// running.
			Collider[] colliders = m_game_objects_to_show[index].GetComponents<Collider>();
			for (int colliders_index = 0; colliders_index < colliders.Length; ++colliders_index)
			{
				colliders[colliders_index].enabled = enabled_status;
				modification_made = true;
			}
			Renderer[] renderers = m_game_objects_to_show[index].GetComponents<Renderer>();
			for (int renderers_index = 0; renderers_index < renderers.Length; ++renderers_index)
			{
				renderers[renderers_index].enabled = enabled_status;
				modification_made = true;
			}
            // Should be good for widgets.
            UIWidget[] ui_widgets = m_game_objects_to_show[index].GetComponents<UIWidget>();
            for (int ui_widgets_index = 0; ui_widgets_index < ui_widgets.Length; ++ui_widgets_index)
            {
                ui_widgets[ui_widgets_index].enabled = enabled_status;
                modification_made = true;
            }
		}
		for (int index = 0; index < m_game_objects_to_activate.Length; ++index)
		{
			if (m_game_objects_to_activate[index] == null)
			{
				continue;
			}
			m_game_objects_to_activate[index].SetActive(enabled_status);
			modification_made = true;
		}
		for (int index = 0; index < m_game_objects_to_deactivate.Length; ++index)
		{
			if (m_game_objects_to_deactivate[index] == null)
			{
				continue;
			}
			// This list is inverted: for a state of true, the activate list becomes active and
			// this list inactive.
			m_game_objects_to_deactivate[index].SetActive(!enabled_status);
		    modification_made = true;
		}
		for (int index = 0; index < m_buttons_to_enable.Length; ++index)
		{
			if (m_buttons_to_enable[index] == null)
			{
				continue;
			}
			// Buttons are switched through IsAvailable rather than their enabled flag.
			m_buttons_to_enable[index].IsAvailable = enabled_status;
			modification_made = true;
		}
	}
}

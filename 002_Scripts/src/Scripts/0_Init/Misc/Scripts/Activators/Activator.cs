using System;
using System.Diagnostics;
using UnityEngine;
/// <summary>
/// We needed a way to auto-post stuff through the Metrics Engine for key initial game events.
/// This class makes this generic.
/// </summary>
public abstract class Activator : MonoBehaviour
{
	/// <summary>
	/// Each Activator has one trigger for activate and one untrigger for deactivate. When both use
	/// the same type, the instance handlers schedule activate first and then deactivate.
	/// </summary>
	public enum TriggerType
	{
		OnEnable,   // Activate called in OnEnable()
		OnAwake,    // Activate called in Awake()
		OnRequest,  // Activate called via using the 'request()' method
		OnDisable,	// Activate called in OnDisable()
		OnDestroy,	// Activate called in OnDestroy()
		OnClick		// Activate called in OnClick()
	}
	[SerializeField] private float m_activation_delay = 0.0f;
	[SerializeField] private float m_deactivation_delay = 0.0f;
	[SerializeField] private TriggerType m_trigger_type = TriggerType.OnRequest;
	[SerializeField] private TriggerType m_untrigger_type = TriggerType.OnRequest;
	/// <summary>
	/// When named and found as an ABVariableBool, activation is gated on that variable.
	/// Deactivation is never gated.
	/// </summary>
	[SerializeField] private string m_enabled_leanplum_variable_name;
	[SerializeField] private bool m_invert_leanplum_variable_value = false;
	
	private ABVariableBool ab_bool = null;
	
	/// <summary>
	/// Cache off component values if any
	/// </summary>
	protected void Awake()
	{
		if(!string.IsNullOrEmpty(m_enabled_leanplum_variable_name))
		{
			// A name that is not found, or that is not an ABVariableBool, leaves ab_bool null and
			// activation ungated.
			ab_bool = ABVariableBase.find(m_enabled_leanplum_variable_name) as ABVariableBool;
		}

		// Negative activation delays are clamped to zero. Any delay of zero or less calls activate
		// immediately.
		if(m_activation_delay < 0.0f)
		{
			m_activation_delay = 0.0f;
		}


		// Awake runs before OnEnable, so OnAwake triggers fire ahead of OnEnable triggers on the
		// same object.
		if(m_trigger_type == TriggerType.OnAwake)
		{
			delay_and_activate();
		}


		if(m_untrigger_type == TriggerType.OnAwake)
		{
			delay_and_deactivate();
		}
	}

	/// <summary>
	/// Called when the game object is activated
	/// </summary>
	protected void OnEnable()
	{
		// OnEnable and OnDisable run on every toggle of the object, so these triggers can fire
		// many times.
		if(m_trigger_type == TriggerType.OnEnable)
		{
			delay_and_activate();
		}


		if(m_untrigger_type == TriggerType.OnEnable)
		{
			delay_and_deactivate();
		}
	}

	/// <summary>
	/// Called when the game object is deactivated
	/// </summary>
	protected void OnDisable()
	{
		if(m_trigger_type == TriggerType.OnDisable)
		{
			delay_and_activate();
		}


		if(m_untrigger_type == TriggerType.OnDisable)
		{
			delay_and_deactivate();
		}
	}

	/// <summary>
	/// Called when the game object is destroyed
	/// </summary>
	protected void OnDestroy()
	{
		if(m_trigger_type == TriggerType.OnDestroy)
		{
			delay_and_activate();
		}


		if(m_untrigger_type == TriggerType.OnDestroy)
		{
			delay_and_deactivate();
		}
	}

	/// <summary>
	/// Unity does not send OnClick on its own. It runs only when another component invokes it.
	/// </summary>
	protected void OnClick()
	{
		if(m_trigger_type == TriggerType.OnClick)
		{
			delay_and_activate();
		}

		if(m_untrigger_type == TriggerType.OnClick)
		{
			delay_and_deactivate();
		}
	}

	/// <summary>
	/// Requests that the derived class does its 'thing'. 
	/// </summary>
	public void request()
	{
		if(m_trigger_type == TriggerType.OnRequest)
		{
			delay_and_activate();
		}
		
		
		if(m_untrigger_type == TriggerType.OnRequest)
		{
			delay_and_deactivate();
		}
	}

	/// <summary>
	/// Activates the activators with their specified trigger type
	/// on all activators attached to the specified component.
	/// </summary>
	public static void activate_all_activators(Component component, TriggerType trigger_type)
	{
		// Unlike the instance handlers, this uses else-if. An activator whose trigger and
		// untrigger both match will only activate.
		Activator[] activators = component.GetComponents<Activator>();
		
		foreach(Activator activator in activators)
		{
			if(activator.m_trigger_type == trigger_type)
			{
				activator.delay_and_activate();
			}
			else if(activator.m_untrigger_type == trigger_type)
			{
				activator.delay_and_deactivate();
			}
		}
	}
	
	/// <summary>
	/// Activates the activators with their specified trigger type
	/// on all activators attached to the specified GameObject.
	/// </summary>
	public static void activate_all_activators(GameObject game_object, TriggerType trigger_type)
	{
		// Same as the Component overload, but looks up the activators on a GameObject.
		Activator[] activators = game_object.GetComponents<Activator>();
		
		foreach(Activator activator in activators)
		{
			if(activator.m_trigger_type == trigger_type)
			{
				activator.delay_and_activate();
			}
			else if(activator.m_untrigger_type == trigger_type)
			{
				activator.delay_and_deactivate();
			}
		}
	}
	
	/// <summary>
	/// Activates this instance with the specified delay time.
	/// </summary>
	private void delay_and_activate()
	{
		if(ab_bool != null)
		{
			// Skips when the variable's value equals the inversion flag. Example: Value false
			// without inversion skips, and Value true with inversion skips.
			if((!ab_bool.Value && !m_invert_leanplum_variable_value) || (ab_bool.Value && m_invert_leanplum_variable_value))
			{
				return;
			}
		}
		
		if(m_activation_delay <= 0.0f)
		{
			activate();
		}
		else
		{
			GameHelper.wait_to_call(this, activate, m_activation_delay, false);
		}
	}

	/// <summary>
	/// Deactivate this instance with the specified delay time.
	/// </summary>
	private void delay_and_deactivate()
	{
		// m_deactivation_delay is not clamped. Any value of zero or less runs deactivate
		// immediately, and ab_bool is not consulted.
		if(m_deactivation_delay <= 0.0f)
		{
			deactivate();
		}
		else
		{
			GameHelper.wait_to_call(this, deactivate, m_deactivation_delay, false);
		}
	}
	
	/// <summary>
	/// Check internals for potential problems (i.e no assinged texture, etc.)
	/// This won't be compiled in for non editor builds.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	protected virtual void validity_checks()
	{
	}
	
	/// <summary>
	/// Derived classes will implement this method instead of Awake()
	/// </summary>
	protected abstract void activate();


	/// <summary>
	/// Derived classes will implement this method instead of deactivate
	/// </summary>
	protected virtual void deactivate()
	{
		
	}
}

/*
 * Singleton that shows and hides the out-of-grabs popup, handles its three buttons and sends a
 * metric when the popup is shown and when either offer button is pressed. init registers the
 * callbacks and subscribes to Player.current_grabs, so any change that leaves grabs positive
 * closes the popup. The popup is created on demand, reused while it exists, and destroyed on
 * dismiss.
 */
using UnityEngine;
using System.Collections.Generic;

public class OutOfConsumablesScreen : MonoBehaviourSingleton<OutOfConsumablesScreen>
{
	[SerializeField] private ResourceID m_popup_resource;
	private GameObject                  m_popup_obj;

	public void Awake()
	{
		MonoBehaviourSingleton<OutOfConsumablesScreen>.Instance = this;
	}

	public void init()
	{
		CallbackRegistry.register_callback("OutOfGrabs.click_free_grabs", on_click_free_grabs);
		CallbackRegistry.register_callback("OutOfGrabs.click_buy_grabs", on_click_buy_grabs);
		CallbackRegistry.register_callback("OutOfGrabs.click_dismiss", on_click_dismiss);
		
		// Expects Player.current_grabs to be registered before init runs.
		NamedValueBase grabs = NamedValueRegistry.Root.get_named_value("Player.current_grabs");
		grabs.on_changed_event += disable_on_grabs_gain;
	}

	public void dismiss()
	{
		if(m_popup_obj != null)
		{
			Object.Destroy(m_popup_obj);
			m_popup_obj = null;
		}
	}

	public void display()
	{
		// Repeated calls reuse the open popup rather than creating a second one, but the display
		// metric is still sent on every call.
		if(m_popup_obj == null)
		{
			m_popup_obj = ResourceManager.create(m_popup_resource, gameObject.transform, true);
		}
		
		send_metrics("Name", "NotEnoughGrabs", "Displayed", "UI", "Dialogs");

		JoystickManager joystick_mgr = JoystickManager.get_instance();
		if(joystick_mgr)
		{
			joystick_mgr.center_joystick();
		}
	}

	public bool is_active()
	{
		return m_popup_obj != null;
	}

	private void on_click_free_grabs(int index, GameObject game_object)
	{		
		dismiss();
		
		send_metrics("ButtonName", "NotEnoughGrabs_FreeGrabsButton", "ButtonPressed", "UI", null);
		// Passes a fixed parameter of 2 rather than the button index, while the buy path forwards
		// the index.
		CallbackRegistry.call("GameUIManager.free_grabs", 2, gameObject);
	}

	private void on_click_buy_grabs(int index, GameObject game_object)
	{
		dismiss();

		send_metrics("ButtonName", "NotEnoughGrabs_GetGrabsButton", "ButtonPressed", "UI", null);
		CallbackRegistry.call("GameUIManager.open_shop_screen", index, gameObject);
	}

	private void on_click_dismiss(int index, GameObject game_object)
	{
		dismiss();
	}

	/// <summary>
	/// Sends a single key and value pair. The overload depends on secondary_type: the display call
	/// passes "Dialogs" and uses the four-argument constructor, while button presses pass null and
	/// use the three-argument one.
	/// </summary>
	private void send_metrics(string data_key, string data_val, string event_name, string primary_type, string secondary_type = null) {
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[data_key] = data_val;
		
		MetricEventData event_data = null;
		if (secondary_type == null) {
			event_data = new MetricEventData(event_name, primary_type, data);
		} else {
			event_data = new MetricEventData(event_name, primary_type, secondary_type, data);
		}
		
		CentralMetricsHandler.Instance.track_event(event_data, MetricsLevel.Normal);
	}
	
	private void disable_on_grabs_gain(NamedValueBase named_value)
	{
		// Treats the changed value as an integer; a count above zero closes the popup.
		NamedValueInt grabs = named_value as NamedValueInt;

		if(grabs.Value > 0) 
		{
			dismiss();
		}
	}
}

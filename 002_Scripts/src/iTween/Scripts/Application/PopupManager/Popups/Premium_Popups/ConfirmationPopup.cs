/*
 * Shows a confirmation dialog through a ResourceLoader found by name, passing the header, body and
 * OK-button visibility as named values in NamedValueRegistry.Root. The OK and cancel callbacks
 * raise the matching static event and then unload the dialog.
 */
using System;

public class ConfirmationPopup : Singleton<ConfirmationPopup> 
{
	private const string RESOURCE_LOADER_NAME = "PurchaseConfirmationLoader";
	
	/// <summary>
	/// Makes sure init runs only once, on the first show, so the named values and callbacks are
	/// registered a single time.
	/// </summary>
	private bool m_inited = false;
	
	private ResourceLoader m_resource_loader;
	
	//ngui labels..
	private NamedValueString m_current_header;
	private NamedValueString m_current_body;
	private NamedValueBool m_okay_button_active;
	
	public static event Action on_okay_button_pressed_event;
	public static event Action on_cancel_button_pressed_event;
	
	public ConfirmationPopup()
	{
	}
	
	#region Popup Delegate methods
	
	private void init()
	{
		//set the initial labels..
		m_current_header = NamedValueRegistry.Root.set_string("ConfirmationPopup.header", string.Empty);
		m_current_body = NamedValueRegistry.Root.set_string("ConfirmationPopup.body", string.Empty);
		m_okay_button_active = NamedValueRegistry.Root.set_bool("ConfirmationPopup.okay_active", false);	
		
		//okay callback..
		CallbackRegistry.register_callback("ConfirmationPopup.okay_pressed", okay_pressed);
		
		//cancel callback..
		CallbackRegistry.register_callback("ConfirmationPopup.cancel_pressed", cancel_pressed);
		
		m_inited = true;
	} //end init..
	
	//called when the okay button is pressed..
	private void okay_pressed(int index, UnityEngine.GameObject game_object)
	{
		// Subscribers run before the dialog is unloaded.
		if (on_okay_button_pressed_event != null)
		{
			on_okay_button_pressed_event();
		}
		m_resource_loader.unload();
	} //end okay_pressed..
	
	//called when the cancel button is pressed..
	private void cancel_pressed(int index, UnityEngine.GameObject game_object)
	{
		if (on_cancel_button_pressed_event != null)
		{
			on_cancel_button_pressed_event();
		}
		m_resource_loader.unload();
	} //end cancel_pressed..
	
	#endregion
	
	public void show_confirmation(	string header, 
	                              string body,
	                              bool show_okay_button = true)
	{
		if (!m_inited)
		{
			init();
		}
		
		
		// The loader is cached after the first successful lookup; if it is not found, nothing is
		// shown, the labels stay as they were, and the lookup is tried again on the next call.
		if (m_resource_loader == null)
		{
			m_resource_loader = ResourceLoader.get_loader_from_name(RESOURCE_LOADER_NAME);
			if (m_resource_loader == null)
			{
				return;
			}
		}
		
		//set labels..
		m_current_header.set_value(header);
		m_current_body.set_value(body);
		
		//set okay button status..
		m_okay_button_active.set_value(show_okay_button);
		
		m_resource_loader.load();
	} //end show_confirmation..
} //end ConfirmationPopup..

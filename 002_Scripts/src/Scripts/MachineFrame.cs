/*
 * Exposes a machine frame's display name, set in the Inspector; init has no effect.
 */
using UnityEngine;

public class MachineFrame : MonoBehaviour 
{
	[SerializeField] string m_machine_frame_name = string.Empty;
	
	// -- Extra Functions -- //
	public void init()
	{
	}
	
	// -- Accessors and Mutators -- //
	public string get_machine_name()
	{
		return m_machine_frame_name;
	}
}

/*
 * Holds the lines of one help entry, which init joins into a single newline-separated text, plus a
 * scroll position kept between 0 and 1.
 */
using UnityEngine;

public class HelpScreenItem : MonoBehaviour 
{
	private string m_consolidated_help_text = null;

	private float m_scroll_position = 0;

	// Serializable
	[SerializeField]
	private string[] m_help_text = { "Help Item Description" };

	// Initialize the text
	public void init()
	{
		// init must run before get_help_text, which returns null until then; m_help_text needs at
		// least one entry.
		m_consolidated_help_text = m_help_text[0];

		for( int i = 1; i < m_help_text.Length; i++ )
		{
			m_consolidated_help_text = m_consolidated_help_text + "\n" + m_help_text[i];
		}
	}
	
	// Getter for help text
	public string get_help_text()	{ return m_consolidated_help_text; }

	// Property for scroll position
	public float scroll_position	
	{ 
		get { return m_scroll_position; }
		// For example, 1.4 is stored as 1 and -0.2 as 0.
		set { m_scroll_position = Mathf.Clamp( value, 0, 1 ); }
	}
	
}

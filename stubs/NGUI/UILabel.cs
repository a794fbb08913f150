// Stand-in for NGUI's UILabel: a widget showing text, kept as state (the host's screen command prints it).
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] private string m_text = "";

	public string text
	{
		get { return m_text; }
		set { m_text = value ?? ""; }
	}
}

/*
 * Animates a TextMesh as a loading label, appending a suffix once per tick up to a limit and then
 * starting over from the bare string.
 */
using UnityEngine;

public class AnimateTextMesh : MonoBehaviour
{
	[SerializeField] private string m_start_string = "Loading";
	[SerializeField] private int m_amount_of_appends_before_clear = 3;
	[SerializeField] private float m_tick_rate = 1;
	[SerializeField] private string m_string_to_append_per_tick = ".";

	private TextMesh m_text_mesh_reference;
	private int m_append_count;

	private void Start()
	{
		m_text_mesh_reference = GetComponent<TextMesh>();
		if (m_text_mesh_reference != null)
		{
			m_text_mesh_reference.text = m_start_string;
			// The method is invoked by name, so renaming update_text_mesh stops the animation; the
			// first tick comes after one tick interval.
			InvokeRepeating("update_text_mesh", m_tick_rate, m_tick_rate);
		}
	}

	private void update_text_mesh()
	{
		if (gameObject && m_text_mesh_reference)
		{
			// With the default limit of 3 the count runs 1, 2, 3, 0, so the label shows zero to
			// three dots.
			if (++m_append_count > m_amount_of_appends_before_clear)
			{
				m_append_count = 0;
			}

			string text = m_start_string;
			for (int i = 0; i < m_append_count; ++i)
			{
				text += m_string_to_append_per_tick;
			}

			m_text_mesh_reference.text = text;
		}
	}
}

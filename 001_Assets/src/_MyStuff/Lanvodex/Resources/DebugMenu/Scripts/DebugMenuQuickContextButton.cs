/*
 * Draws one on-screen shortcut button in debug builds that runs the last action assigned to it.
 * Instance finds or creates a GameObject carrying this component, runs initialize and, during
 * play, keeps the object across scene loads. initialize styles and places the button from
 * DebugMenuOptions. set_quick_button_action and clear_quick_button swap the label and action, and
 * OnGUI fits the font to the rect and fires the action on click.
 */
using UnityEngine;
using System;



/// <summary>
/// Manages a quick button overlay for test debugging.
/// </summary>
public class DebugMenuQuickContextButton : MonoBehaviour 
{

	private const float HEIGHT_BUFFER = 4;
	private const float WIDTH_BUFFER = 6;



	private static DebugMenuQuickContextButton s_instance = null;
	private bool m_system_enabled;
	private Action m_current_button_action;
	private GUIStyle m_gui_style = new GUIStyle();
	private Rect m_button_rect = new Rect();
	private string m_current_button_text = string.Empty;



	/// <summary>
	/// Singleton accessor.
	/// </summary>
	public static DebugMenuQuickContextButton Instance {
		get {
			if (s_instance == null) {
				GameObject game_object = GameObject.Find("DebugMenuQuickContextButton");
				if (game_object == null) {
					// The GameObject is created with this component attached, so GetComponent
					// below finds it.
					game_object = new GameObject("DebugMenuQuickContextButton", new Type[] { typeof(DebugMenuQuickContextButton) });
				}
				s_instance = game_object.GetComponent<DebugMenuQuickContextButton>();
				s_instance.initialize();
				if (Application.isPlaying) {
					DontDestroyOnLoad(game_object);
				}
			}
			return s_instance;
		}
	}

	
	
	/// <summary>
	/// Changes the quick use button to surface one specific use option and associated context button.
	/// </summary>
	/// <param name="label">Display text.</param>
	/// <param name="action">Action to fire on click.</param>
	public void set_quick_button_action(string label, Action action)
	{
		// An empty label or a null action is ignored, and the previous button stays as it was.
		if (string.IsNullOrEmpty(label)) {
			return;
		}
		
		if (action == null) {
			return;
		}
		
		m_current_button_text = label;
		m_current_button_action = action;
	}
	
	/// <summary>
	/// Clears the quick button from the display.
	/// </summary>
	public void clear_quick_button()
	{
		m_current_button_text = string.Empty;
		m_current_button_action = null;
	}



	void initialize()
	{
		// Outside debug builds the style is never set up and OnGUI returns at once, so the button
		// never appears.
		m_system_enabled = UnityEngine.Debug.isDebugBuild;
		if (!m_system_enabled) {
			return;
		}

		m_gui_style.alignment = TextAnchor.MiddleCenter;
		m_gui_style.richText = true;
		m_gui_style.wordWrap = true;

		on_display_options_changed_listener();
	}

	void on_display_options_changed_listener()
	{
		m_gui_style.normal.textColor = DebugMenuOptions.Instance.DebugQuickTextColor;
		m_gui_style.normal.background = make_colored_texture(DebugMenuOptions.Instance.DebugQuickBackgroundColor);
		
		m_button_rect = new Rect(0, 0, DebugMenuOptions.Instance.DebugQuickDisplayRect.width, DebugMenuOptions.Instance.DebugQuickDisplayRect.height);

		// In the left half of the screen the button extends right from the anchor x, in the right
		// half it ends there; in the upper half it extends down from the anchor y, in the lower
		// half it ends there. On 1920x1080 with position (0.9, 0.8) and size (0.2, 0.1): anchor
		// (1728, 864), size 384x108, quadrant (1, -1), button at (1344, 756).
		m_button_rect.x = DebugMenuOptions.Instance.DebugQuickDisplayRect.x - (DebugMenuOptions.Instance.DebugQuickScreenQuadrant.x == -1 ? 0 : DebugMenuOptions.Instance.DebugQuickDisplayRect.width);
		m_button_rect.y = DebugMenuOptions.Instance.DebugQuickDisplayRect.y - (DebugMenuOptions.Instance.DebugQuickScreenQuadrant.y == 1 ? 0 : DebugMenuOptions.Instance.DebugQuickDisplayRect.height);
	}
	
	void OnGUI()
	{ 
		if (!m_system_enabled) {
			return;
		}
		
		if (m_gui_style == null) {
			return;
		}

		if (string.IsNullOrEmpty(m_current_button_text) || m_current_button_action == null) {
			return;
		}

		// If the text is too tall, the font is scaled down by the overflow ratio (height 150
		// against 100 at size 30 gives 20). It then grows one point at a time until the text
		// height reaches or passes the rect height. The size is kept across frames.
		float height = m_gui_style.CalcHeight(new GUIContent(m_current_button_text), DebugMenuOptions.Instance.DebugQuickDisplayRect.width);
		if (height > DebugMenuOptions.Instance.DebugQuickDisplayRect.height) {
			m_gui_style.fontSize = Mathf.FloorToInt(m_gui_style.fontSize / (height / DebugMenuOptions.Instance.DebugQuickDisplayRect.height));
		}
		while (height < DebugMenuOptions.Instance.DebugQuickDisplayRect.height) {
			++m_gui_style.fontSize;
			height = m_gui_style.CalcHeight(new GUIContent(m_current_button_text), DebugMenuOptions.Instance.DebugQuickDisplayRect.width);
		}

		if (GUI.Button(m_button_rect, m_current_button_text, m_gui_style)) {
			m_current_button_action();
		}
	}
	
	/// <summary>
	/// Builds a 2x2 texture in one color to serve as a solid background; each call creates a new
	/// texture.
	/// </summary>
	Texture2D make_colored_texture(Color color)
	{
		Color[] colors = new Color[4];
		for (int i = 0; i < colors.Length; ++i) colors[i] = color;
		
		Texture2D texture = new Texture2D(2, 2);
		texture.SetPixels(colors);
		texture.Apply();
		
		return texture;
	}
}

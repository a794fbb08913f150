/*
 * Loads the debug menu's display settings from a ScriptableObject asset in Resources and turns
 * them from screen fractions into pixel values. The first read of Instance loads the asset and
 * runs initialize once. initialize multiplies each fraction by the current screen size and derives
 * the menu's orientation and the quick button's rect and quadrant. All public properties are
 * read-only, and the pixel-based ones keep the screen size seen at that first access.
 */
using UnityEngine;
using System;



/// <summary>
/// Manages settings in the game that control the debug menu.
/// </summary>
public class DebugMenuOptions : ScriptableObject 
{

	// Constants
	public static readonly string ASSET_FILE_PATH = "Assets/Resources/DebugMenuOptions.asset";
	/// <summary>
	/// Resources.Load uses this name, so the asset has to sit in a Resources folder under this file
	/// name.
	/// </summary>
	public static readonly string ASSET_FILE_NAME = "DebugMenuOptions";



	/// <summary>
	/// An event fired whenever something about the editor has changed.
	/// </summary>
	public static event Action on_editor_options_changed_event;

	/// <summary>
	/// The serialized fractions and colors are the stored settings; the unserialized pixel fields
	/// beside them are filled only by initialize.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private float m_base_font_size_percentage = 0.04f;
	private int m_base_font_size;
	[SerializeField]
	[HideInInspector]
	private Vector2 m_display_location_percentage = Vector2.zero;
	private Vector2 m_display_location = new Vector2();
	[SerializeField]
	[HideInInspector]
	private float m_max_screen_width_percentage = 0.5f;
	private float m_max_width;
	private static DebugMenuOptions s_instance;
	[SerializeField]
	[HideInInspector]
	private int m_max_line_items = 15;
	[SerializeField]
	[HideInInspector]
	private Color m_text_color = new Color(1f, 0f, 0f, 1f);
	[SerializeField]
	[HideInInspector]
	private Color m_background_color = new Color(0f, 0f, 0f, 0.8f);
	private bool m_ascending = true;
	private bool m_left_oriented = true;
	[SerializeField]
	[HideInInspector]
	private Vector2 m_debug_quick_display_percentage_position = new Vector2(0f, 0f);
	[SerializeField]
	[HideInInspector]
	private Vector2 m_debug_quick_display_percentage_size = new Vector2(0.2f, 0.1f);
	[SerializeField]
	[HideInInspector]
	private Color m_debug_quick_text_color = new Color(1f, 0f, 0f);
	[SerializeField]
	[HideInInspector]
	private Color m_debug_quick_background_color = new Color(0f, 0f, 0f, 0.8f);
	private Vector2 m_debug_quick_quadrant = new Vector2();
	
	private Rect m_debug_quick_display_rect = new Rect();

	
	
	/// <summary>
	/// Overriden singleton accessor.
	/// </summary>
	public static DebugMenuOptions Instance 
	{
		get {
			// If the asset is missing, Load yields null and nothing is cached, so every later
			// access tries loading again and returns null.
			if (s_instance == null) {
				s_instance = Resources.Load(ASSET_FILE_NAME) as DebugMenuOptions;

				if (s_instance != null) {
					s_instance.initialize();
				}
			}

			return s_instance;
		}
	}


	public float BaseFontSizePercentage 
	{
		get { return m_base_font_size_percentage;}
	}

	public Vector2 DisplayLocationPercentage 
	{
		get { return m_display_location_percentage;}
	}

	public float MaxWidthPercentage 
	{
		get { return m_max_screen_width_percentage;}
	}

	public int BaseFontSize 
	{
		get { return m_base_font_size;}
	}

	public Vector2 DisplayLocation 
	{
		get { return m_display_location;}
	}

	public float MaxWidth 
	{
		get { return m_max_width;}
	}

	public int MaxLines 
	{
		get { return m_max_line_items;}
	}

	public Color TextColor 
	{
		get { return m_text_color;}
	}

	public Color BackgroundColor 
	{
		get { return m_background_color;}
	}

	public bool Ascending 
	{
		get { return m_ascending;}
	}

	public bool LeftHandOriented 
	{
		get { return m_left_oriented;}
	}

	public Vector2 DebugQuickDisplayPercentagePosition 
	{
		get { return m_debug_quick_display_percentage_position;}
	}

	public Vector2 DebugQuickDisplayPercentageSize 
	{
		get { return m_debug_quick_display_percentage_size;}
	}

	public Rect DebugQuickDisplayRect 
	{
		get { return m_debug_quick_display_rect;}
	}

	public Color DebugQuickTextColor 
	{
		get { return m_debug_quick_text_color;}
	}

	public Color DebugQuickBackgroundColor 
	{
		get { return m_debug_quick_background_color;}
	}

	public Vector2 DebugQuickScreenQuadrant 
	{
		get { return m_debug_quick_quadrant;}
	}



	void initialize()
	{
		Vector2 screen_dimensions = new Vector2(Screen.width, Screen.height);
		// Example on a 1920x1080 screen with location fractions (0.25, 0.75): the location becomes
		// (480, 810).
		m_display_location.x = screen_dimensions.x * m_display_location_percentage.x;
		m_display_location.y = screen_dimensions.y * m_display_location_percentage.y;

		// Ascending is true when the location lies below the vertical middle (a larger y), and
		// left-oriented when it lies left of the horizontal middle; in the example above both are
		// true.
		m_ascending = screen_dimensions.y / 2f < m_display_location.y;
		m_left_oriented = screen_dimensions.x / 2f > m_display_location.x;

		// The cast truncates: 1080 * 0.04 = 43.2 gives a base font size of 43.
		m_base_font_size = (int)(screen_dimensions.y * m_base_font_size_percentage);
		m_max_width = screen_dimensions.x * m_max_screen_width_percentage;

		m_debug_quick_display_rect.x = screen_dimensions.x * m_debug_quick_display_percentage_position.x;
		m_debug_quick_display_rect.y = screen_dimensions.y * m_debug_quick_display_percentage_position.y;
		m_debug_quick_display_rect.width = screen_dimensions.x * m_debug_quick_display_percentage_size.x;
		m_debug_quick_display_rect.height = screen_dimensions.y * m_debug_quick_display_percentage_size.y;

		// Quadrant x is -1 when the quick rect's x is left of center, else 1; y is -1 when its y
		// is past the vertical middle, else 1. DebugMenuQuickContextButton uses these signs to
		// choose which way the button extends from its anchor.
		m_debug_quick_quadrant = new Vector2(screen_dimensions.x / 2f > m_debug_quick_display_rect.x ? -1 : 1, (screen_dimensions.y / 2f) < m_debug_quick_display_rect.y ? -1 : 1);
	}
}

/*
 * Shows the bound string as the name of this object's UISprite, with an optional suffix appended.
 * When a maximum width or height is set, it rescales the sprite from its native size to fit. An
 * atlas change reads the current name, strips the suffix and runs the binding again, so the size
 * is recalculated against the new atlas.
 */
using UnityEngine;
using System;

public class ValueSpriteBinding : ValueStringBinding
{
	[SerializeField]
	private string m_suffix = string.Empty;

	[SerializeField]
	private int m_max_width;

	[SerializeField]
	private int m_max_height;

	[SerializeField]
	private bool m_clamp_scale;

	private UISprite m_sprite;

	public override void Awake()
	{
		base.Awake();

		m_sprite = gameObject.GetComponent<UISprite>();
		if (m_sprite != null)
		{
			m_sprite.on_atlas_changed_event += on_atlas_changed_listener;
		}

		// Runs the inherited Update at once, so the named string can be looked up and applied
		// before the first frame.
		Update();
	}

	private void on_atlas_changed_listener()
	{
		if (m_sprite != null)
		{
			string sprite_name = m_sprite.spriteName;
			if ((m_suffix != string.Empty) && (sprite_name != null) && sprite_name.EndsWith(m_suffix, StringComparison.Ordinal))
			{
				// The suffix is removed here because trigger_binding appends it again.
				sprite_name = sprite_name.Substring(0, sprite_name.Length - m_suffix.Length);
			}
			trigger_binding(null, sprite_name);
		}
	}

	protected override void trigger_binding(GameObject game_object, string new_value)
	{
		if (m_sprite == null)
		{
			return;
		}

		if (m_suffix != string.Empty)
		{
			new_value += m_suffix;
		}

		m_sprite.spriteName = new_value;

		if ((m_max_width <= 0) && (m_max_height <= 0))
		{
			return;
		}

		m_sprite.type = UIBasicSprite.Type.Simple;
		m_sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		// The size is reset to the native pixel size first, so the scale below is computed from
		// that size and not from an earlier scaled result.
		m_sprite.MakePixelPerfect();

		float scale = 1.0f;
		if (m_max_width > 0)
		{
			scale = (float)m_max_width / (float)m_sprite.width;
		}
		if (m_max_height > 0)
		{
			// Example with max 100x50 and a 200x200 sprite: the width ratio is 0.5 and the height
			// ratio is 0.25, so the smaller, 0.25, gives 50x50. With only a height limit set,
			// float.MaxValue makes the height ratio win.
			scale = Mathf.Min(m_max_width > 0 ? scale : float.MaxValue, (float)m_max_height / (float)m_sprite.height);
		}

		if (m_clamp_scale)
		{
			// The clamp keeps the scale at or below 1, so small sprites are shrunk when needed but
			// never enlarged.
			scale = Mathf.Clamp01(scale);
		}

		m_sprite.width = Mathf.FloorToInt(m_sprite.width * scale);
		m_sprite.height = Mathf.FloorToInt(m_sprite.height * scale);
	}
}

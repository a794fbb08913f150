// Stand-in for NGUI's UISprite: a sprite of an atlas shown by name; changing the atlas raises on_atlas_changed_event (the game's addition to NGUI).
using System;
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] private UIAtlas m_atlas;
	[SerializeField] private string m_sprite_name;

	public event Action on_atlas_changed_event;

	public UIAtlas atlas
	{
		get { return m_atlas; }
		set
		{
			if (m_atlas == value)
			{
				return;
			}
			m_atlas = value;
			if (on_atlas_changed_event != null)
			{
				on_atlas_changed_event();
			}
		}
	}

	public string spriteName
	{
		get { return m_sprite_name; }
		set { m_sprite_name = value; }
	}

	// the size of the sprite in its atlas
	public void MakePixelPerfect()
	{
		UISpriteData sprite = m_atlas == null ? null : m_atlas.GetSprite(m_sprite_name);
		if (sprite == null)
		{
			return;
		}
		width = sprite.width;
		height = sprite.height;
	}
}

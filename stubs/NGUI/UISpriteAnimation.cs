// Stand-in for NGUI's UISpriteAnimation: steps the UISprite on its object through the atlas sprites whose names start with namePrefix (in name order), framesPerSecond of them a second, looping or stopping at the last.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;

	private UISprite m_sprite;
	private readonly List<string> m_sprite_names = new List<string>();
	private float m_delta;
	private int m_index;
	private bool m_active = true;

	private void Start()
	{
		rebuild_sprite_list();
	}

	private void Update()
	{
		if (!m_active || m_sprite_names.Count <= 1 || framesPerSecond <= 0)
		{
			return;
		}
		m_delta += Time.deltaTime;
		float frame_time = 1f / framesPerSecond;
		while (m_delta >= frame_time && m_active)
		{
			m_delta -= frame_time;
			if (m_index + 1 >= m_sprite_names.Count)
			{
				if (!loop)
				{
					m_active = false;
					break;
				}
				m_index = 0;
			}
			else
			{
				m_index++;
			}
			m_sprite.spriteName = m_sprite_names[m_index];
		}
	}

	// back to the first frame, playing again
	public void ResetToBeginning()
	{
		if (m_sprite == null)
		{
			rebuild_sprite_list();
		}
		m_active = true;
		m_delta = 0f;
		m_index = 0;
		if (m_sprite != null && m_sprite_names.Count > 0)
		{
			m_sprite.spriteName = m_sprite_names[0];
		}
	}

	private void rebuild_sprite_list()
	{
		m_sprite = GetComponent<UISprite>();
		m_sprite_names.Clear();
		if (m_sprite == null || m_sprite.atlas == null)
		{
			return;
		}
		List<UISpriteData> sprites = m_sprite.atlas.spriteList;
		for (int index = 0; index < sprites.Count; index++)
		{
			if (sprites[index] != null && (string.IsNullOrEmpty(namePrefix) || sprites[index].name.StartsWith(namePrefix)))
			{
				m_sprite_names.Add(sprites[index].name);
			}
		}
		m_sprite_names.Sort(string.CompareOrdinal);
	}
}

// Stand-in for NGUI's UIAtlas: the component of an atlas prefab, listing its sprites by name and size; no texture.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] private List<UISpriteData> m_sprites = new List<UISpriteData>();

	public List<UISpriteData> spriteList
	{
		get { return m_sprites; }
	}

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		for (int index = 0; index < m_sprites.Count; index++)
		{
			UISpriteData sprite = m_sprites[index];
			if (sprite != null && sprite.name == name)
			{
				return sprite;
			}
		}
		return null;
	}
}

// Stand-in for NGUI's UITexture: a widget showing a whole texture, kept as state.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] private Texture m_texture;

	public Texture mainTexture
	{
		get { return m_texture; }
		set { m_texture = value; }
	}
}

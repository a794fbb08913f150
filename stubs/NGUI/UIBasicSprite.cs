// Stand-in for NGUI's UIBasicSprite: the base of sprites and textures, with its fill type and the filled part (0 to 1).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
	}

	[SerializeField] private Type m_type = Type.Simple;
	[SerializeField] private float m_fill_amount = 1f;

	public Type type
	{
		get { return m_type; }
		set { m_type = value; }
	}

	public float fillAmount
	{
		get { return m_fill_amount; }
		set { m_fill_amount = Mathf.Clamp01(value); }
	}
}

// Stand-in for NGUI's UIPanel: the state of a panel of widgets (alpha, depth, the offset and height of its clip region); nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] private float m_alpha = 1f;
	[SerializeField] private int m_depth;
	[SerializeField] private Vector2 m_clip_offset;
	// the height of the clip region; 0 for a panel that does not clip, as high as the screen
	[SerializeField] private float m_clip_height;

	public override float alpha
	{
		get { return m_alpha; }
		set { m_alpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return m_depth; }
		set { m_depth = value; }
	}

	public Vector2 clipOffset
	{
		get { return m_clip_offset; }
		set { m_clip_offset = value; }
	}

	public float height
	{
		get { return m_clip_height > 0f ? m_clip_height : Screen.height; }
	}
}

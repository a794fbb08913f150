// Stand-in for NGUI's UIWidget: a drawn element's state (colour, alpha, size in pixels, aspect-ratio rule); nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		Bottom,
	}

	public enum AspectRatioSource
	{
		Free,
	}

	// NGUI keeps a widget at least this many pixels wide and high
	private const int MIN_SIZE = 2;

	[SerializeField] private Color m_color = Color.white;
	[SerializeField] private int m_width = 100;
	[SerializeField] private int m_height = 100;

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	public override float alpha
	{
		get { return m_color.a; }
		set { m_color.a = value; }
	}

	public int width
	{
		get { return m_width; }
		set { m_width = Mathf.Max(value, MIN_SIZE); }
	}

	public int height
	{
		get { return m_height; }
		set { m_height = Mathf.Max(value, MIN_SIZE); }
	}
}

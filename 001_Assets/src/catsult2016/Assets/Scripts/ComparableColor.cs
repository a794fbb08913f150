using System;
using UnityEngine;

/// <summary>
/// A Color that can be held in a NamedValue (which needs comparable values). Compares by r, g, b, then a.
/// </summary>
public class ComparableColor : IComparable
{
	private readonly Color m_color;

	public ComparableColor(Color color)
	{
		m_color = color;
	}

	public Color Color
	{
		get { return m_color; }
	}

	public int CompareTo(object other)
	{
		ComparableColor other_color = other as ComparableColor;
		if (other_color == null) {
			return 1;
		}

		int result = m_color.r.CompareTo(other_color.m_color.r);
		if (result == 0) {
			result = m_color.g.CompareTo(other_color.m_color.g);
		}
		if (result == 0) {
			result = m_color.b.CompareTo(other_color.m_color.b);
		}
		if (result == 0) {
			result = m_color.a.CompareTo(other_color.m_color.a);
		}
		return result;
	}

	public override bool Equals(object other)
	{
		return other is ComparableColor && CompareTo(other) == 0;
	}

	public override int GetHashCode()
	{
		return HashCode.Combine(m_color.r, m_color.g, m_color.b, m_color.a);
	}

	public override string ToString()
	{
		return m_color.ToString();
	}
}

/*
 * Holds, for one aspect ratio set in the Inspector, the resize items that AndroidResizeManager
 * applies when the screen matches that ratio.
 */
using UnityEngine;

public class AndroidResize : MonoBehaviour
{
	[SerializeField] private AndroidResize.AspectRatio m_aspect_ratio;
	[SerializeField] private AndroidResizeItem[] m_resize_item_list;

	public enum AspectRatio
	{
		NexusOne_480x800,
		Droid_480x854,
		TegraTablet_600x1024,
		HTCLegend_320x480,
		Xoom_800x1280
	}

	public AndroidResizeItem[] get_resize_item_list()
	{
		return m_resize_item_list;
	}

	public AndroidResize.AspectRatio get_aspect_ratio()
	{
		return m_aspect_ratio;
	}
}

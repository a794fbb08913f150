// Stand-in for NGUI's UISpriteData: one sprite of an atlas, by name, with its size in pixels.
using System;

[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int width;
	public int height;
}

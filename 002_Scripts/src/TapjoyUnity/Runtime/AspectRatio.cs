/// <summary>
/// Lists indexed aspect ratios, with -1 marking an invalid ratio.
/// </summary>
public enum AspectRatio
{
	Ratio_3_4 = 0,
	Ratio_9_16 = 1,
	Ratio_9_18 = 2,
	Invalid = -1,
}

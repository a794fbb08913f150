/// <summary>
/// Lists faded-background kinds, with None as 0 and Invalid as -1.
/// </summary>
public enum FadedBackgroundType
{
	None = 0,
	Popup = 1,
	World = 2,
	Tutorial = 3,
	Loading = 4,
	Invalid = -1,
}

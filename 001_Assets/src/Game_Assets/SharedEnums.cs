/// <summary>
/// Enumerations shared across game systems. Every member has an explicit value, so reordering
/// members does not change the numbers that are stored or compared.
/// </summary>
public enum AdSystemBannerPosition
{
	Bottom = 0,
	Top = 1,
}

public enum CompareType
{
	Equal = 0,
	GreaterThan = 1,
	GreaterThanOrEqual = 2,
	LessThan = 3,
	LessThanOrEqual = 4,
}

public enum LogLevel
{
	LogVerbose = 0,
	LogDebug = 1,
	LogWarning = 2,
	LogError = 3,
	/// <summary>
	/// LogNone has the highest value and sits above the four levels, which rise in order.
	/// </summary>
	LogNone = 4,
}

public enum MPTKAspectRatio
{
	a_1_x_2 = 12,
	a_2_x_3 = 23,
	a_3_x_4 = 34,
	a_3_x_5 = 480800,
	a_4_x_5 = 45,
	a_9_x_16 = 916,
	a_9_x_18_5 = 9185,
	a_9_x_19_5 = 9195,
	a_10_x_16 = 1016,
	a_240_x_320 = 240320,
	a_600_x_1004 = 6001004,
	a_600_x_1024 = 6001024,
	a_720_x_1184 = 7201184,
	a_800_x_1232 = 8001232,
	/// <summary>
	/// AspectOthers is zero, so it is this enum's default value.
	/// </summary>
	AspectOthers = 0,
}

public enum MetricsLevel
{
	None = 0,
	Debug = 10,
	Low = 20,
	Normal = 30,
	High = 40,
	Vital = 50,
}

public enum TransactionResult
{
	Ongoing = 0,
	Successful = 1,
	Failed = 2,
}

/// Data that can be sorted by display name, unique id or weight
public interface ISortable
{
	string DisplayName { get; }
	string UniqueID { get; }
	/// <summary>
	/// ISortable exposes the three keys that SortType selects between.
	/// </summary>
	int SortWeight { get; }
}

/// <summary>
/// Lists the ways sortable data can be ordered, with None as 0.
/// </summary>
public enum SortType
{
	None = 0,
	DisplayName = 1,
	UniqueID = 2,
	Weight = 3,
}

using System;
using System.Collections.Generic;
using ne_util;

/// <summary>
/// Defines the sorting constraint used when ranking sortable items
/// </summary>
public enum SortType
{
	//--------------------
	// VALUES
	//--------------------
	None   = 0,
	Weight = 1,
	UniqueID = 2,
	DisplayName = 4,
};

/// <summary>
/// Interface describing the contract used when sorting.  Can also be used to enforce strict sorting requirements
/// </summary>
public interface ISortable
{
	string UniqueID { get; }
	int SortWeight { get; }
	string DisplayName { get; }
}

/// <summary>
/// Helper used to sort
/// </summary>
public static class SortingHelper
{
	/// <summary>
	/// Sorts sortable lists
	/// </summary>
	public static void sort<T>(this List<T> source, SortType sort_type, bool ascending = true) where T : ISortable
	{
		// None leaves the collection in its existing order.
		if (sort_type == SortType.None)
			return;

		// Descending order swaps the arguments to compare, so the tie-breaks below are reversed
		// too.
		if (ascending)
			source.Sort((x, y) => compare(x, y, sort_type));
		else
			source.Sort((x, y) => compare(y, x, sort_type));
	}

	/// <summary>
	/// Sorts sortable arrays
	/// </summary>
	public static void sort<T>(this T[] source, SortType sort_type, bool ascending = true) where T : ISortable
	{
		if (sort_type == SortType.None)
			return;

		if (ascending)
			Array.Sort(source, (x, y) => compare(x, y, sort_type));
		else
			Array.Sort(source, (x, y) => compare(y, x, sort_type));
	}

	/// <summary>
	/// Compare used to sort two sortable elements
	/// </summary>
	public static int compare(ISortable a, ISortable b, SortType sort_type)
	{
		// When a and b are equal by Equals, the result is 0 before any key is read.
		if (a.Equals(b))
			return 0;

		int compare_value = 0;

		// The keys fall through as Weight, then DisplayName, then UniqueID. Equal weights are
		// ordered by name, and equal names by id.
		if (sort_type == SortType.Weight)
		{
			compare_value = a.SortWeight.CompareTo(b.SortWeight);
			if (compare_value == 0) // if they have the same weight no need to sort, sort by item sub sorting
				return compare(a, b, SortType.DisplayName); // now sort by Name
		}
		else if (sort_type == SortType.DisplayName && a.DisplayName != null && b.DisplayName != null)
		{
			compare_value = a.DisplayName.CompareTo(b.DisplayName);
			if (compare_value == 0) // if they have the same sub sorting type(like item), we need to sort subject
				return compare(a, b, SortType.UniqueID); // now sort by unique ID
		}
		else if (sort_type == SortType.UniqueID && a.UniqueID != null && b.UniqueID != null)
		{
			compare_value = a.UniqueID.CompareTo(b.UniqueID);
		}

		return compare_value;
	}
}

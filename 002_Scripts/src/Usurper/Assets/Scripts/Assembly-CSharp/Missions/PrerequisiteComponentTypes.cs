/*
 * Maps each PrerequisiteTypes entry to its component class by position, so both declarations must
 * keep the same order.
 */
using System;

public abstract class PrerequisiteComponentTypes
{
	public enum PrerequisiteTypes
	{
		Level, UnlockedItem, ItemPurchased, Currency, Purchasing
	}

	public static Type[] s_prerequisite_types = new Type[5]
	{
		typeof(LevelPrerequisite),
		typeof(UnlockedItemPrerequisite),
		typeof(ItemPurchasedPrerequisite),
		typeof(CurrencyPrerequisite),
		typeof(PurchasingPrerequisite)
	};
}

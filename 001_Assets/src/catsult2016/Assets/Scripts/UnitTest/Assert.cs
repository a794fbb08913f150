/*
 * Provides checks for unit tests, each of which throws AssertFailedException when it fails. The
 * exception message joins the caller's message, if given, with a detail of what was expected. The
 * null checks follow Unity's rule, so a destroyed UnityEngine.Object counts as null even though
 * the reference is still set.
 */
using System;
using System.Collections.Generic;

namespace UnitTest
{
	/// <summary>
	/// Thrown by a failed Assert; its message says what failed.
	/// </summary>
	public class AssertFailedException : Exception
	{
		public AssertFailedException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Checks for unit test methods. Null follows Unity: a destroyed UnityEngine.Object counts as null.
	/// </summary>
	public static class Assert
	{
		public static void isTrue(bool condition, string message = null)
		{
			if (!condition) {
				fail(message, "expected true");
			}
		}

		public static void isFalse(bool condition, string message = null)
		{
			if (condition) {
				fail(message, "expected false");
			}
		}

		public static void isNull(object value, string message = null)
		{
			if (!is_null(value)) {
				fail(message, "expected null, got " + value);
			}
		}

		public static void isNotNull(object value, string message = null)
		{
			if (is_null(value)) {
				fail(message, "expected not null");
			}
		}

		public static void isEqual<T>(T expected, T actual, string message = null)
		{
			// Uses the default comparer, so types that override Equals, such as ComparableColor,
			// are compared by value.
			if (!EqualityComparer<T>.Default.Equals(expected, actual)) {
				fail(message, "expected <" + expected + ">, got <" + actual + ">");
			}
		}

		private static bool is_null(object value)
		{
			UnityEngine.Object unity_object = value as UnityEngine.Object;
			// The cast to object confirms a Unity object is present, then Unity's overloaded ==
			// reports whether it has been destroyed.
			return value == null || ((object)unity_object != null && unity_object == null);
		}

		private static void fail(string message, string detail)
		{
			// For example, message "spawn" with detail "expected true" gives "spawn: expected
			// true"; a null or empty message gives just the detail.
			throw new AssertFailedException(string.IsNullOrEmpty(message) ? detail : message + ": " + detail);
		}
	}
}

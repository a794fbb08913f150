using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnitTest
{
	/// <summary>
	/// Marks a public, parameterless method of a TestCase as a unit test.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class UnitTestMethodAttribute : Attribute
	{
	}

	/// <summary>
	/// Base of a set of unit tests: each [UnitTestMethod] is one test. Run through UnitTestManager.run.
	/// </summary>
	public abstract class TestCase
	{
		/// <summary>
		/// Runs every [UnitTestMethod] of this case; returns "Case.method: message" for each that threw.
		/// </summary>
		public List<string> run_test_methods()
		{
			List<string> failures = new List<string>();
			foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
				if (!method.IsDefined(typeof(UnitTestMethodAttribute), true) || method.GetParameters().Length != 0) {
					continue;
				}

				try {
					method.Invoke(this, null);
				} catch (TargetInvocationException e) {
					Exception cause = e.InnerException ?? e;
					failures.Add(GetType().Name + "." + method.Name + ": " + cause.GetType().Name + ": " + cause.Message);
				}
			}
			return failures;
		}
	}
}

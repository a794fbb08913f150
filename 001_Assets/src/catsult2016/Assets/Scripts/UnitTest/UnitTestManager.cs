using System.Collections.Generic;
using UnityEngine;

namespace UnitTest
{
	/// <summary>
	/// Runs test cases in unit test mode: while IsUnitTestingActive, singletons hand out test instances
	/// (SingletonUnitTestMode), which are released when the run ends.
	/// </summary>
	public static class UnitTestManager
	{
		private static bool s_is_unit_testing_active;

		public static bool IsUnitTestingActive
		{
			get { return s_is_unit_testing_active; }
		}

		/// <summary>
		/// Runs every [UnitTestMethod] of the given cases and logs the outcome; returns the failures (empty if all passed).
		/// </summary>
		public static List<string> run(params TestCase[] test_cases)
		{
			List<string> failures = new List<string>();
			s_is_unit_testing_active = true;
			try {
				foreach (TestCase test_case in test_cases) {
					failures.AddRange(test_case.run_test_methods());
				}
			} finally {
				SingletonUnitTestMode.release_test_instance_objects();
				s_is_unit_testing_active = false;
			}

			foreach (string failure in failures) {
				Debug.LogError("Unit test failed: " + failure);
			}
			Debug.Log("Unit tests: " + test_cases.Length + " case(s), " + failures.Count + " failure(s)");
			return failures;
		}
	}
}

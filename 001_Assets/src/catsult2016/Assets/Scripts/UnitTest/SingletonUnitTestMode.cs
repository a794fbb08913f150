using System.Collections.Generic;

/// <summary>
/// Keeps the instances that singletons create while unit testing is active, so that the end of a run
/// (UnitTest.UnitTestManager.run) destroys the test GameObjects and lets go of the rest.
/// </summary>
public static class SingletonUnitTestMode
{
	private static readonly List<object> s_test_instance_objects = new List<object>();

	public static void add_test_instance_object(object test_instance)
	{
		if (test_instance != null && !s_test_instance_objects.Contains(test_instance)) {
			s_test_instance_objects.Add(test_instance);
		}
	}

	public static void remove_test_instance_object(object test_instance)
	{
		s_test_instance_objects.Remove(test_instance);
	}

	public static void release_test_instance_objects()
	{
		foreach (object test_instance in s_test_instance_objects) {
			UnityEngine.Object unity_object = test_instance as UnityEngine.Object;
			if (unity_object != null) {
				UnityEngine.Object.Destroy(unity_object);
			}
		}
		s_test_instance_objects.Clear();
	}
}

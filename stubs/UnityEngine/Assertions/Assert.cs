// Stand-in for Unity's Assert (UnityEngine.Assertions): a failed assertion is logged as an error, as in the editor; the game goes on.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition)
		{
			if (!condition)
			{
				Debug.LogError("Assertion failed. Value was False\nExpected: True");
			}
		}
	}
}

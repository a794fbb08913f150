// Stand-in for Unity's ScriptableObject (UnityEngine): the base of data assets kept outside any scene.
namespace UnityEngine
{
	/// <summary>
	/// Unity logs a warning when a ScriptableObject is made with new; this stub does not.
	/// </summary>
	public class ScriptableObject : Object
	{
	}
}

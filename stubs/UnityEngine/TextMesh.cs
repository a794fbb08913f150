// Stand-in for Unity's TextMesh (UnityEngine): 3D text whose string and size the code sets and the host reads; nothing is drawn.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		[field: SerializeField] public string text { get; set; } = "";
		[field: SerializeField] public float characterSize { get; set; } = 1f;
	}
}

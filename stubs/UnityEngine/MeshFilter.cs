// Stand-in for Unity's MeshFilter (UnityEngine): the component that holds a model's mesh; the game only finds it and moves its object, so it carries no mesh here.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
	}
}

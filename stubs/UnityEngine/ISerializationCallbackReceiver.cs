// Stand-in for Unity's ISerializationCallbackReceiver (UnityEngine): the hooks a class implements to turn its data into fields Unity can save, and back.
namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}
}

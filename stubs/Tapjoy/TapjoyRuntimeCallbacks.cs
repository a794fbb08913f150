// Stand-in for the Tapjoy SDK's TapjoyRuntimeCallbacks (TapjoyUnity): the component a game extends to answer the SDK's questions at run time.
using UnityEngine;

namespace TapjoyUnity
{
	public abstract class TapjoyRuntimeCallbacks : MonoBehaviour
	{
		public abstract string GetFyberUserId();
	}
}

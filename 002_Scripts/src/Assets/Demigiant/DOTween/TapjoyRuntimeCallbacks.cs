/*
 * Supplies a runtime-callbacks subclass whose user-id override returns an empty string instead of
 * a real id.
 */
using TapjoyUnity.Internal.UnityCompat;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace TapjoyUnity
{
    // Sample implementation of TapjoyRuntimeCallbacks.
    public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
    {
        public override string GetFyberUserId()
        {
            return string.Empty;
        }
    }
}

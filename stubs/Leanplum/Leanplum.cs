// Stand-in for the Leanplum SDK's Leanplum class (LeanplumSDK): device id, start, and the "variables changed" notice.
// No server is reached: Start finishes at once, the variables keep their defaults (no A/B overrides).
using System;

namespace LeanplumSDK
{
    public static class Leanplum
    {
        public delegate void VariablesChangedHandler();

        // Fired when the variables have been received from the server.
        public static event VariablesChangedHandler VariablesChanged;

        private static string s_device_id = null;

        public static void SetDeviceId(string device_id)
        {
            s_device_id = device_id;
        }

        // Starts the session. The stand-in's download is done at once: nothing comes back,
        // so every variable keeps the default it was defined with.
        public static void Start(Action<bool> callback)
        {
            Console.WriteLine("[Leanplum] Start (device id: " + (string.IsNullOrEmpty(s_device_id) ? "none" : s_device_id) +
                              ", " + Var.DefinedCount + " variables): no overrides");

            VariablesChangedHandler handler = VariablesChanged;
            if (handler != null) {
                handler();
            }
            if (callback != null) {
                callback(true);
            }
        }
    }
}

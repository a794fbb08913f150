/*
 * Connects the Tapjoy runtime to Unity once per process. The first Awake binds the Android native
 * methods, forwards Unity's scene-change, scene-load and scene-unload events as wrapped scene
 * records, and installs delegates for the scene count, scene lookups and JSON conversion. Every
 * scene is passed through Wrap, which copies its validity, build index, name and path. Later
 * instances do nothing.
 */
using System.Runtime.CompilerServices;
using TapjoyUnity.Internal.UnityCompat;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace TapjoyUnity.Internal
{
    // Initialization, not intended for general use
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by every instance and persists across scene loads.
        /// </summary>
        private static bool initialized = false;
        private void Awake()
        {
            // Without this guard, each new instance would subscribe the scene handlers again and
            // forward every scene event more than once.
            if (initialized) return;
            initialized = true;

            // Bind native methods.
            ApiBindingAndroid.Install();

            // Listen for scene object change
            SceneManager.activeSceneChanged += (UnityAction<Scene, Scene>) ((oldScene, newScene) => UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene)));
            // The load mode is passed as its integer value.
            SceneManager.sceneLoaded += (UnityAction<Scene, LoadSceneMode>) ((scene, mode) => UnityDependency.OnSceneLoaded(Wrap(scene), (int) mode));
            SceneManager.sceneUnloaded += (UnityAction<Scene>) (scene => UnityDependency.OnSceneUnloaded(Wrap(scene)));
            
            // Set unitydependencies delegates
            UnityDependency.sceneCount = (TapjoyFunc<int>) (() => SceneManager.sceneCount);
            UnityDependency.GetActiveScene = (TapjoyFunc<SceneCompat>) (() => Wrap(SceneManager.GetActiveScene()));
            UnityDependency.GetSceneAt = (TapjoyFunc<int, SceneCompat>) (index => Wrap(SceneManager.GetSceneAt(index)));
            UnityDependency.ToJson = (TapjoyFunc<object, string>) JsonUtility.ToJson;
        }

        /// <summary>
        /// Copies the scene fields the compatibility layer reads; IsValid is captured as well so
        /// that callers can tell when a scene is invalid.
        /// </summary>
        private static SceneCompat Wrap(Scene scene)
        {
            return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
        }
    }
}

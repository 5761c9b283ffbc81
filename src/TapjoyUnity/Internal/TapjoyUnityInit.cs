/*
 * On its first Awake, installs the Android API binding, routes scene load and unload events, scene
 * lookup and JSON serialization into UnityDependency, then writes a fixed push key into the
 * TapjoyComponent on the object named TapjoyUnity if both exist.
 */
using UnityEngine;

namespace TapjoyUnity.Internal
{
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        /// <summary>
        /// Shared by all instances so the hooks are added once; adding them again would fire each
        /// scene callback twice.
        /// </summary>
        private static bool initialized = false;

        private void Awake()
        {
            if (!initialized)
            {
                initialized = true;

                ApiBindingAndroid.Install();

                UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => UnityDependency.OnSceneLoaded(scene, scene.buildIndex, scene.name, scene.path, (int) mode);
                UnityEngine.SceneManagement.SceneManager.sceneUnloaded += (scene) => UnityDependency.OnSceneUnloaded(scene, scene.buildIndex, scene.name, scene.path);
                UnityDependency.sceneCount = () => UnityEngine.SceneManagement.SceneManager.sceneCount;
                UnityDependency.GetSceneAt = (index) => UnityEngine.SceneManagement.SceneManager.GetSceneAt(index);
                UnityDependency.ToJson = JsonUtility.ToJson;

                // Either lookup may find nothing, which leaves the settings unchanged.
                GameObject myGameObject = GameObject.Find("TapjoyUnity");
                if (myGameObject != null)
                {
                    TapjoyComponent tapjoyComponent = myGameObject.GetComponent<TapjoyComponent>();
                    if (tapjoyComponent != null)
                    {
                        tapjoyComponent.settings.AndroidSettings.PushKey = "YOUR_PUSH_SENDER_ID";
                    }
                }
            }
        }
    }
}

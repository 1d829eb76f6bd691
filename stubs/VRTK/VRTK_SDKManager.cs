// Stand-in for VRTK's SDK manager (VRTK 3.x), written for this project: the scene's one manager, its right-controller script alias and the unloading of the loaded SDK setup.
using UnityEngine;

namespace VRTK
{
    public class VRTK_SDKManager : MonoBehaviour
    {
        static VRTK_SDKManager _instance;

        /// <summary>The manager in the scene: the one that woke first, else the first one found.</summary>
        public static VRTK_SDKManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<VRTK_SDKManager>();
                }
                return _instance;
            }
        }

        /// <summary>The object that carries the scripts of the right-hand controller.</summary>
        public GameObject scriptAliasRightController;

        /// <summary>The SDK setup that is loaded (the headset rig); null once unloaded.</summary>
        public GameObject loadedSetup;

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Unloads the loaded SDK setup: its objects are turned off and it is no longer the loaded one.
        /// disableVR also leaves VR mode (there is no device here to switch off).
        /// </summary>
        public void UnloadSDKSetup(bool disableVR = false)
        {
            if (loadedSetup != null)
            {
                loadedSetup.SetActive(false);
            }
            loadedSetup = null;
        }
    }
}

// Stand-in for the Unity engine's camera rendering callbacks, written for this project: each frame, after LateUpdate, every
// enabled camera renders (nothing is drawn): the behaviours on the camera's object get OnPreRender and OnPostRender, and
// every behaviour OnRenderObject, in between, as Unity calls them. Their GL drawing draws nothing; what they compute stands.
using System.Linq;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        static void Render()
        {
            foreach (Camera cam in Camera.allCameras)
            {
                foreach (MonoBehaviour mb in cam.GetComponents<MonoBehaviour>()) if (Live(mb) && started.Contains(mb)) Call(mb, "OnPreRender");
                foreach (MonoBehaviour mb in behaviours.ToArray()) if (Live(mb) && started.Contains(mb)) Call(mb, "OnRenderObject");
                foreach (MonoBehaviour mb in cam.GetComponents<MonoBehaviour>()) if (Live(mb) && started.Contains(mb)) Call(mb, "OnPostRender");
            }
        }
    }
}

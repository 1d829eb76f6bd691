// Stand-in for Unity's Post-Processing v2 (UnityEngine.Rendering.PostProcessing), written for this project: the camera
// component whose volumeLayer names the layers whose post-processing volumes affect the camera. Nothing is drawn here.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessLayer : MonoBehaviour
    {
        /// <summary>Layers of the volumes that this camera takes; an empty mask switches post-processing off.</summary>
        public LayerMask volumeLayer;
    }
}

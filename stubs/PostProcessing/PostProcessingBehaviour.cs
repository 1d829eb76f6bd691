// Stand-in for Unity's Post-Processing Stack v1 (UnityEngine.PostProcessing), written for this project: the component
// that applies a post-processing profile to its camera. Nothing is drawn here; the project only switches it on and off.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
    }
}

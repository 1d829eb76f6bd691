// Stand-in for Unity written for this project: engine members that the camera, selection and VR scripts call.
namespace UnityEngine
{
    public partial class WWW
    {
        /// <summary>Replaces the contents of tex with the downloaded image; does nothing before the download ends.</summary>
        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (!isDone || tex == null)
            {
                return;
            }
            tex.LoadImage(bytes);
        }
    }
}

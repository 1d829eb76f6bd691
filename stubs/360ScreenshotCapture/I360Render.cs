// Stand-in for the 360 Screenshot Capture plugin's I360Render, written for this project: Capture renders the camera's
// surroundings into an equirectangular panorama (width x width/2) and returns it encoded as JPEG or PNG. Here the
// camera is asked for the pixels through the engine stand-in (Camera.Render into a RenderTexture, read back), so the
// image has the requested size and whatever the engine stand-in draws.
using UnityEngine;

public static class I360Render
{
    public static byte[] Capture(int width = 1024, bool encodeAsJPEG = true, Camera renderCam = null, bool faceCameraDirection = true)
    {
        if (renderCam == null)
        {
            renderCam = Camera.main;
        }
        if (renderCam == null)
        {
            Debug.LogError("I360Render: no camera to capture from");
            return null;
        }
        if (width < 2)
        {
            width = 2;
        }
        int height = width / 2;

        RenderTexture target = RenderTexture.GetTemporary(width, height, 24);
        RenderTexture oldTarget = renderCam.targetTexture;
        RenderTexture oldActive = RenderTexture.active;
        try
        {
            renderCam.targetTexture = target;
            renderCam.Render();

            RenderTexture.active = target;
            Texture2D panorama = new Texture2D(width, height, TextureFormat.RGB24, false);
            panorama.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            panorama.Apply();
            byte[] bytes = encodeAsJPEG ? panorama.EncodeToJPG(90) : panorama.EncodeToPNG();
            Object.DestroyImmediate(panorama);
            return bytes;
        }
        finally
        {
            renderCam.targetTexture = oldTarget;
            RenderTexture.active = oldActive;
            RenderTexture.ReleaseTemporary(target);
        }
    }
}

/*
 * Lets the user pick an image file through SimpleFileBrowser and passes it on as a texture.
 * OpenImage sets the filters and starts the coroutine. The coroutine waits for the dialog, reads
 * the whole file, decodes it and opens the editor panel through LinMoTuMgr.CreatePlane.
 */
using Newtonsoft.Json;
using SimpleFileBrowser;
using System.Collections;
using System.IO;
using UnityEngine;
public class LocalLoadImage
{
    public static void OpenImage()
    {
        FileBrowser.SetFilters(true, new FileBrowser.Filter("Images", ".jpg", ".png"), new FileBrowser.Filter("Text Files", ".txt", ".pdf"));
        FileBrowser.SetFilters(true, new FileBrowser.Filter("Images", ".jpg", ".png"), new FileBrowser.Filter("Text Files", ".txt", ".pdf"));
        FileBrowser.SetDefaultFilter(".jpg");
        FileBrowser.SetExcludedExtensions(".lnk", ".tmp", ".zip", ".rar", ".exe");
        FileBrowser.AddQuickLink("Users", "C:\\Users", null);
        SystemEvt.StartCoroutineAction(ShowLoadDialogCoroutine());
    }
    static IEnumerator ShowLoadDialogCoroutine()
    {
        yield return FileBrowser.WaitForLoadDialog(false, null, "Load File", "Load");
        // When the dialog is cancelled, Success is false and nothing is loaded.
        if (FileBrowser.Success)
        {
            Debug.Log(FileBrowser.Success + " " + FileBrowser.Result);
            FileStream cad = new FileStream(FileBrowser.Result, FileMode.Open);
            byte[] imageBytes = new byte[cad.Length];
            cad.Read(imageBytes, 0, (int)cad.Length);
            // LoadImage resizes the texture to the decoded image, so 1024x768 is only an initial
            // size.
            Texture2D texture = new Texture2D(1024, 768);
            texture.LoadImage(imageBytes);
            texture.Apply();
            LinMoTuMgr.CreatePlane(texture);
            cad.Dispose();
        }

    }
}

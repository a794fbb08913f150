using System;
using System.IO;
using UnityEngine;


/// <summary>
/// allows an application to export a hi-resolution screenshot of its gameplay.
/// Screenshot will be placed as a .png in the build directory. Hot key into this feature is with the "k" key.
/// </summary>
public class HiResScreenShots : MonoBehaviour
{
    /// <summary>
    /// This is set by TakeHiResShot or the K key. It is consumed in LateUpdate, so the capture
    /// happens once, after that frame's updates.
    /// </summary>
    private bool takeHiResShot;
    public int resWidth = 2550;
    public int resHeight = 3300;

    /// <summary>
    /// A static function to define where screenshots will be saved. Screenshots will be saved
    /// to the Project Root/Screenshots Folder.
    /// </summary>
    public static string ScreenShotName(int width, int height)
    {
        // This is the parent of Application.dataPath, which is the project root in the editor.
        DirectoryInfo parentDir = new DirectoryInfo(Application.dataPath).Parent;

        //Create if empty
        if(parentDir.GetDirectories("Screenshots") == null || parentDir.GetDirectories("Screenshots").Length == 0)
        {
            // A failure here is only logged, and the file is still written to this path.
            try
            {
                parentDir.CreateSubdirectory("Screenshots");
            }
            catch(Exception e)
            {
                Debug.LogWarning(e.ToString());
            }
        }
        // Example: a 2550x3300 shot is saved as screen_2550x3300_<timestamp>.png. The timestamp
        // has one-second resolution, so two shots in the same second get the same name.
        return string.Format("{0}/Screenshots/screen_{1}x{2}_{3}.png",
                             parentDir,
                             width, height,
                             System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }

    public void TakeHiResShot()
    {
        takeHiResShot = true;
    }

    void LateUpdate()
    {
        takeHiResShot |= Input.GetKeyDown("k");
        if (takeHiResShot)
        {
            // The camera renders offscreen at the configured size, independent of the screen
            // resolution, with a 24-bit depth buffer.
            RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
            GetComponent<Camera>().targetTexture = rt;
            Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
            GetComponent<Camera>().Render();
            // ReadPixels reads from the active render texture, so it must be set before reading
            // and cleared afterwards.
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            GetComponent<Camera>().targetTexture = null;
            RenderTexture.active = null; // added to avoid errors
            Destroy(rt);
            byte[] bytes = screenShot.EncodeToPNG();
            Destroy(screenShot);
            string filename = ScreenShotName(resWidth, resHeight);
            System.IO.File.WriteAllBytes(filename, bytes);
            Debug.Log(string.Format("Took screenshot to: {0}", filename));
            takeHiResShot = false;
        }
    }
}

/*
 * Saves a PNG of everything the cameras show. A coroutine waits for the frame to finish and
 * renders each camera in turn into one screen-sized render texture. It then copies that into a
 * texture, waits another frame, and encodes and writes the file.
 */
using System.Collections;
using UnityEngine;
 
public class Capture : MonoBehaviour {
 
    [ContextMenu("Start ScreenShoot")]
    public void StartScreenShot(string filePath)
    {
        StartCoroutine(ScreenShot(filePath));
    }
    private IEnumerator ScreenShot(string filePath)
    {
        yield return new WaitForEndOfFrame();
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
        Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

        foreach (Camera camera in Camera.allCameras)
        {
            camera.targetTexture = rt;
            camera.Render();
            camera.targetTexture = null;
        }
        // ReadPixels reads from the active render texture, so rt must be made active first.
        RenderTexture.active = rt;
         screenShot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        Camera.main.targetTexture = null;
        RenderTexture.active = null; 
        Destroy(rt);
        yield return 0;
        byte[] bytes = screenShot.EncodeToPNG();
        System.IO.File.WriteAllBytes(filePath, bytes);
        Destroy(screenShot);
    }
}

/*
 * Builds a frozen, blurred backdrop when enabled. After a short wait it renders the listed cameras
 * at half screen size into a temporary texture and runs the material over it. It then copies the
 * result into a Texture2D shown by the RawImage and disables those cameras. OnDisable turns them
 * back on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo.Popup
{
public class BlurOnce : MonoBehaviour
{
  [SerializeField] private List<Camera> cameraList;
  [SerializeField] private RawImage image;
  [SerializeField] private Material material;

  private WaitForSeconds waitTime = new WaitForSeconds(.1f);
  private WaitForEndOfFrame frameEnd = new WaitForEndOfFrame();
  private Texture2D screenshot;
  
  public void OnEnable()
  {
    image.enabled = false;
    StartCoroutine(TakeScreenShot());
  }

  protected IEnumerator TakeScreenShot()
  {
    // The wait and the end-of-frame yield let the scene finish rendering before the capture.
    yield return waitTime;
    
    yield return frameEnd;

    var screenHeight = (int)(Screen.height * .5f);
    var screenWidth = (int)(Screen.width * .5f);

    var target = RenderTexture.GetTemporary(screenWidth,screenHeight, 24);
    target.MarkRestoreExpected();

    // Rendering in ascending depth order layers the cameras as they would appear on screen.
    cameraList = cameraList.OrderBy(p => p.depth).ToList();

    foreach (var cam in cameraList)
    {
      cam.targetTexture = target;
      cam.Render();
    }

    Graphics.Blit(null, target, material);
    // The last capture is destroyed as a new one replaces it, so repeated enables keep only one.
    if (screenshot != null) Destroy(screenshot);
    screenshot = new Texture2D(screenWidth, screenHeight, TextureFormat.RGB24, false);
    // ReadPixels reads from the active render texture, so it must run after the blit and before
    // RenderTexture.active is cleared.
    screenshot.ReadPixels(new Rect(0, 0, screenWidth, screenHeight), 0, 0);
    screenshot.Apply();

    image.texture = screenshot;
    image.enabled = true;

    foreach (var cam in cameraList)
    {
      cam.targetTexture = null;
      // The cameras stay off while the backdrop shows, because the still image stands in for their
      // output.
      cam.enabled = false;
    }

    RenderTexture.active = null;
    RenderTexture.ReleaseTemporary(target);
  }


  private void OnDisable()
  {
    foreach (var cam in cameraList)
    {
      if (cam != null)
      {
        cam.enabled = true;
      }
    }
  }
}
}

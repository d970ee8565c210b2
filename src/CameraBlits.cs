using UnityEngine;

/// <summary>
/// Limits how often a camera renders: Blit freezes the picture between captures, Skip renders by
/// hand on a timer.
/// </summary>
public class CameraBlits : MonoBehaviour
{
  public RenderTexture mSavedTexture;
  public int everyNframe = 20;
  public CameraBlitMode Mode;
  private float elapsed;
  private Camera cam;

  private void Start()
  {
    this.cam = this.GetComponent<Camera>();
    if (this.Mode != CameraBlitMode.Skip)
      return;
    // In Skip mode Unity's own rendering is turned off, and Update does the rendering instead.
    this.cam.enabled = false;
  }

  private void OnRenderImage(RenderTexture source, RenderTexture destination)
  {
    if (this.Mode != CameraBlitMode.Blit)
      return;
    if (this.mSavedTexture == null)
      this.mSavedTexture = Instantiate<RenderTexture>(source);
    // Captures a new frame once every everyNframe frames, for example every 20th, and shows the
    // saved one in between.
    if (Time.frameCount % this.everyNframe == 0)
      Graphics.Blit(source, this.mSavedTexture);
    Graphics.Blit(this.mSavedTexture, destination);
  }

  private void Update()
  {
    if (this.Mode != CameraBlitMode.Skip)
      return;
    this.elapsed += Time.deltaTime;
    // Frames are turned into seconds assuming 60 fps, so 20 frames gives a render about every 0.33
    // s.
    if (this.elapsed <= this.everyNframe / 60f)
      return;
    this.elapsed = 0.0f;
    this.cam.RenderDontRestore();
  }
}

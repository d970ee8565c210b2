/*
 * Holds a battle background's renderers and per-wave spawn points, and turns each wave's camera
 * and prop objects on or off as the battle moves between waves. Awake collects every MeshRenderer
 * in the hierarchy and deactivates the camera points of all waves after the first. After that,
 * WaveEnd(n) turns off the cameras of wave n-1 and WaveStart(n) turns on those of wave n. The
 * getters return null for an index equal to or past the array length.
 */
using System;
using UnityEngine;

public class ATLBattleBGModel : MonoBehaviour
{
	[Serializable]
	public class CameraWaveSpawnPoints
  {
	public GameObject[] CameraSpawnPoints;

	public GameObject WaveSpawnPoint;
  }

  public MeshRenderer[] BGMeshes;

  public ATLBattleBGModel.CameraWaveSpawnPoints[] WavePoints;

  public Color characterTintColor = new Color(1.0f, 1.0f, 1.0f);

  private void Awake()
  {
    // Replaces whatever was assigned in the inspector. GetComponentsInChildren also includes a
    // renderer on this object itself.
    this.BGMeshes = base.GetComponentsInChildren<MeshRenderer>();
    for (int index = 0; index < this.WavePoints.Length; ++index)
	{
	  // Wave 0's camera points keep whatever active state they were authored with.
	  if (index != 0)
      {
        foreach (GameObject cameraSpawnPoint in this.WavePoints[index].CameraSpawnPoints)
          cameraSpawnPoint.SetActive(false);
      }
    }
  }

  public void WaveStart(int _wave)
  {
    foreach (GameObject cameraSpawnPoint in this.WavePoints[_wave].CameraSpawnPoints)
      cameraSpawnPoint.gameObject.SetActive(true);
  }

  public void WaveEnd(int _wave)
  {
    // Wave 0 has no previous wave, so this return also prevents indexing at -1.
    if (_wave == 0)
      return;
    foreach (GameObject cameraSpawnPoint in this.WavePoints[_wave - 1].CameraSpawnPoints)
      cameraSpawnPoint.gameObject.SetActive(false);
  }

  public GameObject GetWaveSpawnPoint(int _wave)
  {
    if (this.WavePoints.Length > _wave)
      return this.WavePoints[_wave].WaveSpawnPoint;
    return null;
  }

  public GameObject[] GetCameraPositionObjects(int _wave)
  {
    if (this.WavePoints.Length > _wave)
      return this.WavePoints[_wave].CameraSpawnPoints;
    return null;
  }

  public void HideInactiveWaves(int _currentWave)
  {
    for (int index = 0; index < this.WavePoints.Length; ++index)
    {
      GameObject waveSpawnPoint = this.WavePoints[index].WaveSpawnPoint;
      // Only the current wave's props are shown and every other wave's are hidden; waves with no
      // spawn point are skipped.
      bool _show = index == _currentWave;
      if (waveSpawnPoint != null)
        this.ShowChildren(waveSpawnPoint, _show);
    }
  }

  public void ShowComingWaveProps(int _currentWave)
  {
    // Unlike HideInactiveWaves, this only shows the wave's props and leaves the other waves as
    // they are.
    GameObject _go = this.WavePoints.Length > _currentWave ? this.WavePoints[_currentWave].WaveSpawnPoint : null;
    if (_go == null)
      return;
    this.ShowChildren(_go, true);
  }

  private void ShowChildren(GameObject _go, bool _show)
  {
    // Passing true includes inactive children, and the result contains _go's own transform, so _go
    // itself is toggled too.
    Transform[] componentsInChildren = _go.GetComponentsInChildren<Transform>(true);
    foreach (Transform transform in componentsInChildren)
    {
      if (transform != this.transform)
        transform.gameObject.SetActive(_show);
    }
  }
}

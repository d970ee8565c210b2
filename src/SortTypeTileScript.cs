/*
 * A single sort-option tile that swaps between its default and selected backgrounds. It passes
 * clicks, with its ButtonIndex, and audio requests to callbacks its owner assigns.
 */
using UnityEngine;

public class SortTypeTileScript : MonoBehaviour
{
	public delegate void OnClickDelegate(int _index);

	public delegate void OnClickAudio();

	public TMPro.LORNETIATextMeshProUGUI SortName;

	public GameObject DefaultBG;

	public GameObject SelectedBG;

	public SortTypeTileScript.OnClickDelegate OnClickCallback;

	public SortTypeTileScript.OnClickAudio OnClickAudioCallback;

	/// <summary>
	/// Stays -1 until assigned, and OnClick passes it on unchanged.
	/// </summary>
	public int ButtonIndex = -1;

	private void Start()
	{}

	public void SetSelected(bool selected)
	{
		this.DefaultBG.SetActive(!selected);
		this.SelectedBG.SetActive(selected);
	}

	public void OnClick()
	{
		if (this.OnClickCallback != null)
		{
			this.OnClickCallback(this.ButtonIndex);
		}
	}

	public void OnPlayAudio()
	{
		if (this.OnClickAudioCallback != null)
		{
			this.OnClickAudioCallback();
		}
	}
}

using MisaFen;
using UnityEngine;

/// <summary>
/// The gacha room behind the menus: the backstage that the draw plays in, and the mode of the draw
/// on show (a store draw, a post-match draw, or none).
/// </summary>
public class GachaSequenceController : Singleton<GachaSequenceController>
{
	public MeshRenderer GachaRoomMesh;
	public GameObject BackstageRoot;

	public GachaModeEnum GachaMode = GachaModeEnum.None;

	/// <summary>
	/// Shows the backstage (the room with it) in place of the menus' screen.
	/// </summary>
	public void OpenBackstage()
	{
		SetBackstage(true);
	}

	public void CloseBackstage()
	{
		SetBackstage(false);
	}

	void SetBackstage(bool open)
	{
		if (BackstageRoot != null)
		{
			BackstageRoot.SetActive(open);
		}
		if (GachaRoomMesh != null)
		{
			GachaRoomMesh.gameObject.SetActive(open);
		}
	}
}

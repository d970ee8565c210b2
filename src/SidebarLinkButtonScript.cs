using System;
using UnityEngine;

/// <summary>
/// The component of the sidebar link button prefab; its button lives on the prefab's root.
/// </summary>
public class SidebarLinkButtonScript : MonoBehaviour
{
	public SidebarLinkButton SidebarLinkBtn = new SidebarLinkButton();

	void Awake()
	{
		if (SidebarLinkBtn.ButtonParent == null)
		{
			SidebarLinkBtn.ButtonParent = gameObject;
		}
		if (SidebarLinkBtn.button == null)
		{
			SidebarLinkBtn.button = GetComponentInChildren<UnityEngine.UI.Button>();
		}
		if (SidebarLinkBtn.button == null)
		{
			SidebarLinkBtn.button = gameObject.AddComponent<UnityEngine.UI.Button>();
		}
	}
}

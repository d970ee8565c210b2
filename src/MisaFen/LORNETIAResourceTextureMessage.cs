using System;
using UnityEngine;
using UnityEngine.UI;

namespace MisaFen
{
	/// <summary>
	/// What an on-demand texture load of LORNETIAResourceManager tells: the path asked, the image
	/// it fills, and the texture once it is there.
	/// </summary>
	public class LORNETIAResourceTextureMessage
	{
		public string Path;
		public Image Image;
		public Texture Texture;

		public bool IsDone { get { return Texture != null; } }

		public LORNETIAResourceTextureMessage(string path, Image image)
		{
			Path = path;
			Image = image;
		}
	}
}

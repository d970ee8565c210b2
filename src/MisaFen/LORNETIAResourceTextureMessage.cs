using System;
using UnityEngine;
using UnityEngine.UI;

namespace MisaFen
{
	/// <summary>
	/// What an on-demand texture load of LORNETIAResourceManager tells: the path asked, the image
	/// it fills, the load's id (with which it can be stopped) and the texture once it is there.
	/// It reads as its load id where an int is asked for.
	/// </summary>
	public class LORNETIAResourceTextureMessage
	{
		public string Path;
		public Image Image;
		public int LoadId;
		public Texture Texture;

		public bool IsDone { get { return Texture != null; } }

		public LORNETIAResourceTextureMessage(string path, Image image, int loadId)
		{
			Path = path;
			Image = image;
			LoadId = loadId;
		}

		public static implicit operator int(LORNETIAResourceTextureMessage message)
		{
			return message == null ? 0 : message.LoadId;
		}
	}
}

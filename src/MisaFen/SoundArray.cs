using System;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// The sounds of one sound index, of which one is picked at random each time it plays.
	/// </summary>
	[Serializable]
	public class SoundArray
	{
		public AudioClip[] sounds = new AudioClip[0];
	}
}

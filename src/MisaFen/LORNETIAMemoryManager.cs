using System;
using System.Collections;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// Frees the memory of assets nothing uses any more; busy while that runs.
	/// </summary>
	public class LORNETIAMemoryManager : LORNETIASingleton<LORNETIAMemoryManager>
	{
		public bool busy { get; private set; }

		/// <summary>
		/// A call while one runs waits for it; callback runs when the memory is freed.
		/// </summary>
		public void UnloadUnusedAssetsAsync(Action callback = null)
		{
			StartCoroutine(UnloadRoutine(callback));
		}

		IEnumerator UnloadRoutine(Action callback)
		{
			while (busy)
			{
				yield return null;
			}
			busy = true;
			yield return Resources.UnloadUnusedAssets();
			GC.Collect();
			busy = false;
			if (callback != null)
			{
				callback();
			}
		}
	}
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MisaFen
{
	/// <summary>
	/// Puts on-demand animation packages on fighters. A package's bundle holds clips; each one
	/// replaces the clip of the same name in the controllers it is given (the fighter's and the
	/// fight camera's).
	/// </summary>
	public class ODBManager : Singleton<ODBManager>
	{
		public IEnumerator LoadODBPackageCo(List<RuntimeAnimatorController> ctlrs, ODBPackageInfo info)
		{
			AssetBundle bundle = null;
			WrestlerItem wrestler = info.player != null ? info.player.Wrestler : null;
			if (wrestler != null)
			{
				if (info.type == ODBPackageType.WEAPON || info.type == ODBPackageType.WEAPON_MODEL)
				{
					// Weapon bundles are loaded before the fight, so the answer comes at once.
					WeaponItem weapon = wrestler.GetEquippedWeapon(true);
					if (weapon != null && weapon.Weapon != null)
					{
						weapon.Weapon.LoadWeaponAssetBundleAsync(info.type, (b, p) => bundle = b, null);
					}
				}
				else if (wrestler.EquipedSkinVisual != null)
				{
					yield return wrestler.EquipedSkinVisual.LoadODBAssetBundleAsync(info.type, (b, p) => bundle = b);
				}
			}
			if (bundle == null)
			{
				Debug.LogWarning("ODBManager: no " + info.type + " package to load");
				yield break;
			}
			foreach (RuntimeAnimatorController ctlr in ctlrs)
			{
				if (ctlr == null)
				{
					continue;
				}
				AnimationClip[] clips = ctlr.animationClips;
				for (int i = 0; i < clips.Length; i++)
				{
					AnimationClip clip = clips[i] != null ? bundle.LoadAsset<AnimationClip>(clips[i].name) : null;
					if (clip != null)
					{
						clips[i] = clip;
					}
				}
			}
		}
	}
}

using System;
using System.Collections.Generic;

namespace MisaFen
{
	/// <summary>
	/// The answers about the weapon cache: the player's weapons (12100, the whole list), a weapon
	/// after its upgrade (12103) and the cache's new size (12104). Equipping (12101) and dropping
	/// (12102) answer only success; the wrestlers they change come as 7002.
	/// </summary>
	public partial class ICMultiplayer
	{
		[CommMessageHandler(12100)]
		protected void ProcessWeapons(int message, List<object>.Enumerator dataEnumerator)
		{
			if (GetMessageResponse(message).errorCode < ICErrorCode.OK)
			{
				return;
			}
			Dictionary<string, WeaponItem> weapons = PlayerInfoScript.Instance.SaveData.ResourcesData.Weapons;
			weapons.Clear();
			foreach (object o in (List<object>)dataEnumerator.Current)
			{
				WeaponItem weapon = new WeaponItem((Dictionary<string, object>)o);
				weapons[weapon.UniqueID] = weapon;
			}
		}

		[CommMessageHandler(12103)]
		protected void ProcessWeaponUpgrade(int message, List<object>.Enumerator dataEnumerator)
		{
			if (GetMessageResponse(message).errorCode < ICErrorCode.OK)
			{
				return;
			}
			WeaponItem upgraded = new WeaponItem((Dictionary<string, object>)dataEnumerator.Current);
			PlayerInfoScript.Instance.SaveData.ResourcesData.Weapons[upgraded.UniqueID] = upgraded;
		}

		[CommMessageHandler(12104)]
		protected void ProcessWeaponIncreaseLimit(int message, List<object>.Enumerator dataEnumerator)
		{
			if (GetMessageResponse(message).errorCode < ICErrorCode.OK)
			{
				return;
			}
			WPResourceData resources = PlayerInfoScript.Instance.SaveData.ResourcesData;
			resources.WeaponInventorySpace = TFUtils.LoadInt((Dictionary<string, object>)dataEnumerator.Current, "WeaponInventorySpace", resources.WeaponInventorySpace);
		}
	}
}

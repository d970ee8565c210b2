using System.Collections;
using UnityEngine;
using MisaFen;

/// <summary>
/// The cheaper look of the battle on low-end devices (KFFLODManager): the superstars' materials
/// take simpler shaders, and a little after the battle starts (InitDelayed) every superstar
/// already in the fight is switched as well.
/// </summary>
public class LowEndManager : Singleton<LowEndManager>
{
	public const string LOW_END_BATTLE_SHADER = "Mobile/Bumped Diffuse";
	public const string LOW_END_MENU_SHADER = "Mobile/Diffuse";

	public bool IsInitialized { get; private set; }

	public void InitDelayed(float delay)
	{
		StartCoroutine(InitDelayedCoroutine(delay));
	}

	IEnumerator InitDelayedCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		foreach (WrestlerModel model in FindObjectsOfType<WrestlerModel>())
		{
			FixShadersInWrestler(model.gameObject, true);
		}
		IsInitialized = true;
	}

	/// <summary>
	/// On a low-end device every material of the superstar (its children too) gets the low-end
	/// shader of the battle, or of the menus when not in battle; elsewhere nothing changes.
	/// </summary>
	public static void FixShadersInWrestler(GameObject wrestler, bool inBattle = true)
	{
		if (wrestler == null || !KFFLODManager.IsLowEndDevice())
		{
			return;
		}
		Shader shader = Shader.Find(inBattle ? LOW_END_BATTLE_SHADER : LOW_END_MENU_SHADER);
		foreach (Renderer renderer in wrestler.GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material material in renderer.sharedMaterials)
			{
				if (material != null)
				{
					material.shader = shader;
				}
			}
		}
	}
}

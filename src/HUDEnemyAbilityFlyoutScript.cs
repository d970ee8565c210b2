/*
 * Empty Unity component that declares no fields or behavior.
 */
using UnityEngine;

public class HUDEnemyAbilityFlyoutScript : MonoBehaviour
{
	public HUDEnemyAbilityFlyoutScript()
	{
	}
}

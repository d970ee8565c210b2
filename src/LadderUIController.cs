/*
 * Empty Unity component that declares no fields or behavior.
 */
using MisaFen;
using System.Runtime.CompilerServices;
using UnityEngine;

public class LadderUIController : MonoBehaviour
{
	public LadderUIController()
	{
	}
}

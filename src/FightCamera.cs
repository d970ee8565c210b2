/*
 * Component holding one per-camera flag, clearRenderBuffer, which defaults to true.
 */
using UnityEngine;

public class FightCamera : MonoBehaviour
{
	public bool clearRenderBuffer = true;
}

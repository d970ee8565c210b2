/*
 * Facial animation triggers, one member per expression, loop or victory face, with Idle as
 * default.
 */
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Events;

// All of the animation types.
public enum FacialAnimTrigger {
	Idle,
	Blink,
	LayingDown,
	Attacker,
	Angry_Loop,
	Surprised,
	Pain1,
	Pain2,
	Arrogant,
	Scream,
	Struggle_Loop,
	Washface_Loop,
	Victory01,
	Victory02,
	Victory03,
	Victory04,
	Victory05,
	VictoryDark01,
}

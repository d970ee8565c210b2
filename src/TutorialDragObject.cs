using System;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// A tutorial target that the player drags rather than taps; the TutorialController keeps these in
/// the state's drag list.
/// </summary>
public class TutorialDragObject : TutorialObject
{
}

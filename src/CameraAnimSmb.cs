/*
 * Declares a serializable field-of-view setting and an empty animator state behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class FieldOfViewControl
{
  public bool FOVIsCustom;
  public float FOVCustomValue;
}

public class CameraAnimSmb : StateMachineBehaviour
{
}

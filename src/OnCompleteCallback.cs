/*
 * Declares a delegate type taking no arguments and returning nothing.
 */
using UnityEngine;

public delegate void OnCompleteCallback();

using System;

/// <summary>
/// Marks a field of a narrative screen that a story may set: a story variable of the field's name
/// replaces the field's value when the story loads (NarrativeEngine.ApplyInkOverrides).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class InkOverrideAttribute : Attribute
{
}

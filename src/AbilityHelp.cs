using UnityEngine;

public class AbilityHelp : MisaFen.Singleton<AbilityHelp>
{
}

using System.Collections.Generic;
using MisaFen;

public class WeaponData : LoadableData
{
}

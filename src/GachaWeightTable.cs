using System.Collections.Generic;
using MisaFen;

public class GachaWeightTable : LoadableData
{
}

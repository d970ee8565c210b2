using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

public class FactionFeudController : UIScreen
{
}

/*
 * Pairs a point-method ID with its type and completion flag, and looks up the method's data by ID
 * on each access.
 */
using UnityEngine;
using TMPro;
using MisaFen;


public class RBEPointMethodEntry
{
	public string 	PointMethodID;
	public RBEPointMethodType MethodType;
	public bool 	Completed;

	public RBEPointMethodEntry( string id, RBEPointMethodType type, bool completed = false )
	{
		PointMethodID = id;
		MethodType = type;

		// The completed argument is stored only for Bonus methods. Every other type keeps
		// Completed false.
		if( type == RBEPointMethodType.Bonus )
		{
			Completed = completed;
		}
		else
		{
			if( completed )
			{
			}
		}
	}


	public RBEPointMethodData Data
	{
		get { return DataManagerCore<RBEPointMethodDataManager, RBEPointMethodData>.Instance.GetData( PointMethodID ); }
	}


}

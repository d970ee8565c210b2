/*
 * Ties a Sprite's lifetime to a GameObject: StoreSP records both, then Update, OnDestroy or a
 * missing target destroys the Sprite and removes this component.
 */
using UnityEngine;

namespace MisaFen
{
	public class AutoDestroyODL : MonoBehaviour
	{
		
		//Sprite type
		private Sprite Sp;
		private GameObject targetObj;
		private bool haveTarget;
		#region Sprite with AutoDestroy

		public void StoreSP(Sprite sp,GameObject obj)
		{
			// Storing a different Sprite destroys the previous one first; storing the same one
			// again keeps it alive.
			if (Sp != null && Sp != sp)
			{
				Destroy (Sp);
			}
			Sp = sp;
			targetObj = obj;
			haveTarget = (targetObj != null && Sp != null);
			if (!haveTarget)
			{
				ForceClear();
				Destroy(this);
			}

		}

		public void ForceClear()
		{
			if (Sp != null)
			{
				Destroy(Sp);
				Sp = null;
			}
		}

		void Update()
		{
			if (haveTarget)
			{
				if (targetObj == null || Sp == null)
				{
					haveTarget = false;
					ForceClear();
					Destroy(this);
				}
			}
		}


		void OnDestroy()
		{
			ForceClear();
		}
		#endregion
	}
}

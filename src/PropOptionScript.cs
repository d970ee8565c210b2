/*
 * Mirrors and turns prop objects. Flip applies one shared scale factor and rotation to every
 * object in FlipObjects, while FlipIndividual uses each PropList entry's own values. Scaling
 * multiplies the current local scale, so two calls with (-1,1,1) turn (2,2,2) into (-2,2,2) and
 * back again. Rotation replaces the angles rather than adding to them.
 */
using UnityEngine;
public class PropOptionScript : MonoBehaviour
{
    public Vector3 FlipAxis = new Vector3(1, 1, 1);
    public GameObject[] FlipObjects;

    public Vector3 NewRotation = new Vector3(0, 0, 0);

    public PropList[] Prop_List;

    [System.Serializable]
    public class PropList
    {
        public GameObject FlipObj;
        public Vector3 AxisToFlip = new Vector3(1, 1, 1);
        public Vector3 ObjRotation = new Vector3(0, 0, 0);
    }

    public void Flip()
    {
        foreach (GameObject Obj in FlipObjects)
        {
            if (FlipAxis != Vector3.one)
                Obj.transform.localScale = Vector3.Scale(Obj.transform.localScale, FlipAxis);

            if (NewRotation != Vector3.zero)
                Obj.transform.localEulerAngles = new Vector3(NewRotation.x, NewRotation.y, NewRotation.z);
        }
    }

    public void FlipIndividual()
    {
        foreach (PropList p in Prop_List)
        {
            Transform Obj = p.FlipObj.transform;
            // An all-zero axis is skipped here so the object is not scaled to nothing, but an axis
            // with only some zero components still applies.
            if (p.AxisToFlip != Vector3.one && p.AxisToFlip != Vector3.zero)
                Obj.localScale = Vector3.Scale(Obj.localScale, p.AxisToFlip);

            if (p.ObjRotation != Vector3.zero)
            {
                Vector3 Rot = p.ObjRotation;
                Obj.localEulerAngles = new Vector3(Rot.x, Rot.y, Rot.z);
            }
        }
    }
}

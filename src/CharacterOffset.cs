/*
 * Each frame after animation, turns a shoulder bone so that the hand on that side points at a
 * target held at a fixed offset from the opposite side's prop. By default it drives the left arm
 * toward the right prop; isForLeft mirrors every bone choice. The target object is created on the
 * first UpdateOffset call, and later calls leave it unchanged.
 */
using UnityEngine;
using MisaFen;

public class CharacterOffset : MonoBehaviour
{
    public bool isForLeft = false;
    public bool onoff = true;

    GameObject myShoulder;
    GameObject myHand;
    GameObject otherHand;
    GameObject myWeapon;
    Vector3 targetDir;
    Vector3 currentDir;
    Vector3 cross;
    Vector3 targetPos;

    GameObject indicator;

    void Awake()
    {
        if (!isForLeft)
        {
            myShoulder = gameObject.FindInChildren("Puppet_L_Clavicle");
            myHand = gameObject.FindInChildren("Puppet_L_Hand");
            otherHand = gameObject.FindInChildren("Puppet_R_Hand");
            myWeapon = gameObject.FindInChildren("Puppet_R_Prop");
        }
        else
        {
            myShoulder = gameObject.FindInChildren("Puppet_R_Clavicle");
            myHand = gameObject.FindInChildren("Puppet_R_Hand");
            otherHand = gameObject.FindInChildren("Puppet_L_Hand");
            myWeapon = gameObject.FindInChildren("Puppet_L_Prop");
        }
    }

    public void UpdateOffset(Vector3 offset)
    {
        if (myWeapon && otherHand )
        {
            // Only the first offset takes effect, because the indicator is created once and never
            // repositioned.
            if (indicator == null)
            {
                indicator = new GameObject("OffsetTarget");
                indicator.transform.parent = myWeapon.transform;
                indicator.transform.localPosition = offset;
            }
        }
    }

    void Update()
    {
    }

    void LateUpdate()
    {
        if (onoff && indicator && myShoulder != null)
        {
            targetDir = indicator.transform.position - myShoulder.transform.position;
            currentDir = myHand.transform.position - myShoulder.transform.position;

            // Rotating the shoulder about its own position by -angle around Cross(target, current)
            // turns the shoulder-to-hand line onto the shoulder-to-target line.
            float angle = Vector3.Angle(targetDir, currentDir);
            cross = Vector3.Cross(targetDir, currentDir);

            myShoulder.transform.RotateAround(myShoulder.transform.position, cross.normalized, -angle);
        }
    }
}

/*
 * Outside battle, keeps a character's left hand on the right-hand prop of a two-handed weapon; it
 * also stores a spine yaw offset that eases back to zero. Awake caches the hand, prop and spine
 * bones and, in the front end only, creates an "IK" child under the left hand. SetHandAttach moves
 * that object under the right prop and, after a short delay, sets HandAttachOn. From then on,
 * LateUpdate copies the object's position and rotation onto the left hand after animation has
 * posed it.
 */
using System.Collections;
using UnityEngine;
using MisaFen;

public class CharacterCustomSetting : MonoBehaviour
{
    Transform LHand;
    Transform RProp;
    Transform Spine2;
    Transform Spine1;
    GameObject Dummy;
    Vector3 SpineOffsetVal = Vector3.zero;
    bool checkDummyOnRHand = false;
    /// <summary>
    /// The left hand's local position from Awake, restored when the attach is switched off.
    /// </summary>
    Vector3 originalLHandPos;

    public bool HandAttachOn = false;
    bool SpineOffset = false;

    void Awake()
    {
        LHand = gameObject.FindInChildren("Puppet_L_Hand").transform;
        originalLHandPos = LHand.localPosition;
        RProp = gameObject.FindInChildren("Puppet_R_Prop").transform;
        Spine2 = gameObject.FindInChildren("Puppet_Spine2").transform;
        Spine1 = gameObject.FindInChildren("Puppet_Spine1").transform;

        if (SceneFlowManager.Instance.InFrontEnd())
        {
            Dummy = new GameObject("IK");
            Dummy.transform.SetParent(LHand);
            Dummy.transform.localPosition = Vector3.zero;
            Dummy.transform.localEulerAngles = Vector3.zero;
        }
    }
    
    void LateUpdate()
    {
        if (HandAttachOn)
        {
            LHand.position = Dummy.transform.position;
            LHand.rotation = Dummy.transform.rotation;
        }
    }

    public void SetSpineOffset(float angle)
    {
        // A nonzero angle sets the yaw offset at once; zero starts a gradual fade instead of
        // clearing it immediately.
        if (angle != 0)
        {
            SpineOffset = true;
            SpineOffsetVal = new Vector3(0, angle, 0);
        }
        else {
            StartCoroutine(delayedSpineOffsetTurnoff());
        }
    }

    public void SetHandAttach(bool handIKSwitch)
    {
	    if(SceneFlowManager.Instance.InBattleScene()){
	    	return;
	    }

        WrestlerModel model = gameObject.GetComponent<WrestlerModel>();
        if (model && model.WeaponPackage)
        {
            bool checkOffSet = false;
            // The attach is skipped for one-hand weapons, and when the character has a
            // CharacterOffset while the package defines a nonzero hand offset.
            if (gameObject.GetComponent<CharacterOffset>() && model.WeaponPackage.HandWeaponOffset != Vector3.zero)
            {
                checkOffSet = true;
            }

            if (!model.WeaponPackage.isOneHand && !checkOffSet)
            {
                if (handIKSwitch)
                {
                    // The dummy moves to the prop once, at 0.1 s; the attach switches on at 0.2 s,
                    // after the move.
                    if (!checkDummyOnRHand)
                        StartCoroutine(delayedParentLHandtoRProp(0.1f));

                    StartCoroutine(delayedHandAttach(0.2f));
                }
                else
                {
                    HandAttachOn = handIKSwitch;
                    LHand.localPosition = originalLHandPos;
                }
            }
        }
    }

    IEnumerator delayedHandAttach(float t)
    {
        yield return new WaitForSeconds(t);
        if (Dummy)
        {
            HandAttachOn = true;
        }
    }

    IEnumerator delayedSpineOffsetTurnoff()
    {
        // Each frame multiplies the offset by 0.95; from 30 degrees it falls below 0.01 after
        // about 157 frames, and only then is SpineOffset cleared.
        while (Mathf.Abs(SpineOffsetVal.y) > 0.01f)
        {
            float y = SpineOffsetVal.y * 0.95f;
            SpineOffsetVal = new Vector3(0, y, 0);

            yield return null;
        }
        SpineOffset = false;
    }

    IEnumerator delayedParentLHandtoRProp(float t)
    {
        yield return new WaitForSeconds(t);
        if (!Dummy)
            yield break;
        // The dummy's local pose is zeroed while it is still under the left hand. SetParent then
        // keeps its world pose, so the hand's current grip relative to the prop is preserved.
        Dummy.transform.localPosition = Vector3.zero;
        Dummy.transform.localEulerAngles = Vector3.zero;
        Dummy.transform.SetParent(RProp);
        checkDummyOnRHand = true;
    }
}

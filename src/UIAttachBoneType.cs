using UnityEngine;

/// <summary>
/// Member names must match the server's strings exactly, so a rename breaks the mapping.
/// </summary>
public enum UIAttachBoneType {
    //These enum types will have a direct correlation with the string that the server will send over.

    Puppet_Head,
    Puppet_Spine2,
    Puppet_L_UpArm,
    Puppet_R_UpArm,
    Puppet_L_Hand,
    Puppet_R_Hand,
    Puppet_R_Calf_2BN,
    Puppet_L_Calf_2BN
}

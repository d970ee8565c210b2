/*
 * Panel modes: buying a contract or showing the active one.
 */
using UnityEngine;

public enum ContractDetailPanelMode
{ 

    Buy,
    ShowActiveContract
}

/*
 * Chat channel scopes: global, faction and faction feud.
 */
using JsonFx.Json;
using WhiteLabel.Messages;
using MessageFactory;
using UnityEngine;
using WhiteLabel.Proxy;

public enum ChatChannelType 
{
    GLOBAL,
    FACTION,
    FACTION_FEUD
}

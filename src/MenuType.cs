using UnityEngine;

/// <summary>
/// The prefab name is ToString() plus "_Screen", so renaming a member changes which prefab loads.
/// </summary>
public enum MenuType {          //Each screen's corresponding prefab string will be MenuType.ToString() + "_Screen" ("Home_Screen", "Roster_Screen")
    /// <summary>
    /// None is 0 and is the default of an unset menu field.
    /// </summary>
    None,
    Home,
    FightModal,
    Roster,
    Poster,
    Gacha,
    Alliance,
    More,
    Stats,
    Moves,
    Train,
    Move_Upgrade,
    QuestLevelMenu,
    QuestMap,
    Prep,
    Chat,   //Use this for the allinace chat panel so it fades in over the bottom half of the screen
    Store,
    News,
    Main,       //PVP Main/Base screen
    Poster_Info,
    PVPHub, //PVP Panelphone
    PVPOffensiveSS, //PVP Panelphone
    PVPMultiplayerMatchMaking, //PVP Panelphone
    PVPLeaderboardReward, //PVP Panelphone
    PVPLeaderboard, //PVP Panelphone
    PVPTopPlayers, //PVP Tablet
    PVPMilestoneReward, //PVP Panelphone
    PVPBattleLog,//PVP Panelphone
    PVPDefensiveSS,
    PVELeague,
    PVEMap,
    PVEVSScreen,
    Wrestler_Evo,
    RosterTile,
    No_Alliance,
    Alliance_Search,
    Alliance_Create,
    Alliance_Main,
    Alliance_ChooseLogo,
    Alliance_ChooseBoost,
    Alliance_BottomMenu,
    Alliance_Roster,
    Alliance_BattleLog,
    Alliance_Chat, //Changed this to be "Alliance_Chat_World", "Alliance_Chat_Group", "Alliance_Chat_Private"
    Alliance_Settings,
    Alliance_Top,
    WrestlerSelectBanner,
    Move_Upgrade_PvE,
    Move_Upgrade_PvP,
    PVPVSScreen,
    Roster_View,
    Poster_Detail,
    Sort_RosterInFullView,  //dunno where this should go. this is for roster in the full view.
    Sort_Poster,
    Sort_RosterInBanner,    //this is for when roster is called from a full screen like evostation and stats
    Facebook_Connect,
    Move_Upgrade_OffensiveSS,
    Move_Management,
    Move_Management_PvE,
    Move_Management_PvP,
    Move_Management_OffensiveSS,
    Move_Management_DefensiveSS,
    Move_Upgrade_DefensiveSS,
    Mailbox,
    Alliance_ChooseLogo_FromAllianceCreate,
    /// <summary>
    /// Each chat channel has its own member and so its own "_Screen" prefab name.
    /// </summary>
    Alliance_Chat_InBottomMenu,                                 //Show this when the chat channel is group
    Alliance_Chat_World_InBottomMenu,                           //Show this when the chat channel is world
    Alliance_Chat_Alliance_InBottomMenu,                        //Show this when the chat channel is alliance
    Alliance_Chat_Private_InBottomMenu,                         //Show this when the chat channel is private
    Alliance_Chat_Room_InBottomMenu,                            //Show this when the chat channel is in private room
    MailboxViewMessage,
    MailboxRewardEarned,
    PVECircuitSelect,
    PVECircuitSelect_Missions,
    PVETourSelect,
    PVETourSelect_Missions,
    PVECylinderMap,
    PVECylinderMap_Missions,
    /// <summary>
    /// Gacha_Result maps to "Gacha_Result_Screen" by the same naming rule.
    /// </summary>
    Gacha_Result,
    PVEVSScreen_Mission,
    Move_Management_PvE_Mission,
    Move_Upgrade_PvE_Mission,
    Blocked_Users,
    PVECylinderMap_Mission_NoTour,
    PVEVSScreen_Mission_NoTour,
    Move_Management_PvE_Mission_NoTour,
    Move_Upgrade_PvE_Mission_NoTour,

    /// <summary>
    /// Inserting a member anywhere shifts every later value, Menu_Count included.
    /// </summary>
    Roster_Default,
    Roster_SS,
    Roster_SS_Detail,
    Roster_Move_Default,
    Roster_Move_Equip,
    Roster_Move_Upgrade,
    Inventory,
    Missions,
    RBEEvent,
    RBEEvent_Detail,
    RBEEvent_Rewards,
    
    FightCard,
    FightCardHub,

    Roster_Weapons,
    Gear,
    Achievements,
    PVECharacterStories,
    PVEHardMode,
    BattleSpeedUp,
    Consumables,
    FindMenu,
    LTECharacterBoosts,
    FreeDailyGacha,
    BattlePurchaseLockedRewards,
    /// <summary>
    /// Menu_Count must stay last; its value equals the number of members declared before it.
    /// </summary>
    Menu_Count
}

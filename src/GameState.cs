/// <summary>
/// Battle flow states, from loading and intro through mirrored P1 and P2 turn, move and ability
/// phases, then defeat, health countdown, victory, retry and wave events. Values are implicit and
/// sequential, so inserting a member shifts the number of every member after it, and the P1 and P2
/// blocks stay parallel only while both keep the same order.
/// </summary>
public enum GameState {
    LoadingData,
    LoadingLevel,
    WaitForLevelLoad,
    Intro,
    WrestlerEntrance,
    WrestlerEntranceWaiting,
    WaitForIntro,
    Waiting,
    Idle,

    P1Cooldown,
    P1TurnBanner,
    P1TurnStart,
    P1Reshuffling,
    P1RandomColorGems,
    P1CountdownGems,
    P1AI,
    P1Turn,
    P1TurnContinue,
    P1TurnLose,
    P1PlayingMove,
    P1InvalidMove_Wait,
    P1InvalidMove,
    P1Ability,
    P1AbilityUserInput,

    P2Cooldown,
    P2TurnBanner,
    P2TurnStart,
    P2Reshuffling,
    P2RandomColorGems,
    P2CountdownGems,
    P2AI,
    P2Turn,
    P2TurnContinue,
    P2TurnLose,
    P2PlayingMove,
    P2InvalidMove_Wait,
    P2InvalidMove,
    P2Ability,
    P2AbilityUserInput,

    P1Defeated,
    P2Defeated,

    HealthCountdown,
    HealthCountdown_WaitForIcons,   //Wait until all the icons have been animated in
    HealthCountdown_LootGems,
    HealthCountdown_LootCascade,

    P1Victory,
    P2Victory,

    WaitForRetry,
    UpdateStatusDisplay,

    //WAR GAMES:

    P1WaveDefeated,
    PreWaveEvent,
    PostWaveP1DefeatedEvent,
    PostWaveP2DefeatedEvent,
}

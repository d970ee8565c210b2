using UnityEngine;

public enum QuestLineEnum {
    Main,
    Special,
    Event,
    Recurrent,
    Daily,
    Tutorial,

    //v0.10.0.3: added FightCard for FCQuestState with associated "{0}_v{1}" pieces {"FightCard", "0.10.0.3"}
    FightCard,
    Character,
    /// <summary>
    /// Count is last, so its value of 8 equals the number of quest lines.
    /// </summary>
    Count
}

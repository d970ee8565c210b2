/// <summary>
/// Stack_Roster = The counter for roster messages. When roster is refreshed (still has
/// messages to view)
/// Stack_Loot = The counter for loot stack. When loot has messages to view in it.
/// Stack_AllianceChat = The total counter for alliance chat messages.
/// Stack_Missions = The total counter for missions panel messages.
/// Stack_Inventory = The total counter for inventory messages.
/// Stack_PVP = The total counter for PVP messages.
/// Stack_MailRewards = The total counter for mail messages with rewards.
/// Stack_MailMessages = The total counter for mail messages that do not give rewards.
/// Stack_DailyGacha = The total counter for the free daily gacha stack.
/// Stack_AllianceHelp = The total counter for alliance help on Alliance Main Screen.
/// Stack_GlobalChat = The total counter for global chat messages.
/// Stack_FactionFeudChat = The total counter for faction feud chat messages.
/// Stack_StoreOffer = The total counter for store offers.
/// Stack_Battle = The total counter for user battles, containing messages such as daily free gacha.
/// Stack_WarGame = The total counter for the user wargames remaining. Either completed or not completed.
/// Stack_Invasion = The total counter for the user completed kaiju's, containing messages such as daily
/// free gacha.
/// Stack_LTPVE = The total counter for user LTE's.
/// </summary>
public enum StackCountType {
	/// <summary>
	/// Powers of two from 1 through 65536, so several counters can share one int as flags.
	/// </summary>
	Stack_Roster = 1,
	Stack_Loot = 2,
	Stack_AllianceChat = 4,
	Stack_Missions = 8,
	Stack_Inventory = 16,
	Stack_PVP = 32,
	Stack_MailRewards = 64,
	Stack_MailMessages = 128,
    Stack_DailyGacha = 256,
    Stack_AllianceHelp = 512,
    /// <summary>
    /// These two names start with lowercase "stack_", and Enum.Parse matches case by default.
    /// </summary>
    stack_GlobalChat = 1024,
    stack_FactionFeudChat = 2048,
    Stack_StoreOffer = 4096,
    Stack_Battle = 8192,
    Stack_WarGame = 16384,
    Stack_Invasion = 32768,
    /// <summary>
    /// Stack_LTPVE is bit 16; all seventeen flags ORed together give 131071.
    /// </summary>
    Stack_LTPVE = 65536
}

using System.Collections.Generic;
using MessageFactory;
using WhiteLabel.Messages;

/// <summary>
/// Game notices are messages that can store their own information and should be able to
/// be reinitialized by re-reading the serialized data.
/// </summary>
public interface IGameNotice {

	/// <summary>
	/// Each game notice should have a unique key to a dictionary that gets passed in from the server.
	/// This is to help the mobile client reference the correct notice on the server. If a notice passed
	/// back to the server does not have an ID and the mobile client attempts to save it, the server will
	/// reject it by giving the mobile client an error, replying with NOTICE_SAVE_FAIL.
	/// </summary>
	string ID { 
		get;
		set;
	}

    void PopulateAndStart();
    void GiveReward();
    /// <summary>
    /// Serialize fills a caller-supplied dictionary; the summary says the notice is rebuilt by
    /// re-reading it.
    /// </summary>
    void Serialize(Dictionary<string, object> dict);
    /// <summary>
    /// Deserialize should accept any dictionary that Serialize produced.
    /// </summary>
    void Deserialize(Dictionary<string, object> dict);
}

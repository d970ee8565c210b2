using System.Collections.Generic;
using MisaFen;

/// <summary>
/// One row of the trainer blueprint: a superstar group that, trained with a wrestler, gives that
/// wrestler a buff (BuffID, named as in BuffData.RegisterBuffData) once the wrestler's talent
/// reaches minTalentScore. param1 is the buff's target or second value (a gem, gem modifier or
/// move name, or a number), param2 its main value.
/// </summary>
public class TrainerData : LoadableData
{
	/// <summary>
	/// Whose side a buff works for: the user's wrestlers, the AI's, or both.
	/// </summary>
	public enum TrainerType
	{
		User,
		AI,
		Both
	}

	public string SSGroup;
	public string BuffID;
	public string param1;
	public float param2;
	public int minTalentScore;
	public TrainerType trainerType;

	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "ID");
		SSGroup = TFUtils.LoadString(dict, "SSGroup", string.Empty);
		BuffID = TFUtils.LoadString(dict, "BuffID", string.Empty);
		param1 = TFUtils.LoadString(dict, "Param1", string.Empty);
		param2 = TFUtils.LoadFloat(dict, "Param2", 0f);
		minTalentScore = TFUtils.LoadInt(dict, "MinTalentScore", 0);
		trainerType = (TrainerType)System.Enum.Parse(typeof(TrainerType), TFUtils.LoadString(dict, "TrainerType", "Both"));
	}
}

/// <summary>
/// The matchmaking preferences of a player: the kinds of game, difficulties and partner skill levels they are willing to play with.
/// </summary>
public  struct MatchmakingData
{
	/// <summary>
	/// Fifteen independent flags in three groups of five: game kind, difficulty and partner skill.
	/// Any number in a group can be set at once.
	/// </summary>
	public bool Preference_Cooperative;
	public bool Preference_Competitive;
	public bool Preference_Adventure;
	public bool Preference_Brainteaser;
	public bool Preference_Action;
	public bool Preference_Difficulty_ImpossibleToLose;
	public bool Preference_Difficulty_Easy;
	public bool Preference_Difficulty_Medium;
	public bool Preference_Difficulty_Hard;
	public bool Preference_Difficulty_ImpossibleToWin;
	public bool Preference_PartnerSkill_NewPlayer;
	public bool Preference_PartnerSkill_NotSoGood;
	public bool Preference_PartnerSkill_Average;
	public bool Preference_PartnerSkill_PrettyGood;
	public bool Preference_PartnerSkill_InsanelyGood;

	/// <summary>
	/// Expects the 15 '|'-separated fields that SerializeToString writes, in the same order. Fewer
	/// fields throw, and extra fields are ignored.
	/// </summary>
	public static MatchmakingData DeserializeFromString(string SerializedString)
	{
		MatchmakingData result;

		// A new struct starts with every flag false. Each is then set from its own field.
		result = new MatchmakingData();
		
		string[] segments = SerializedString.Split('|');
		
		result.Preference_Cooperative= Configuration.ReadBool(segments[0]);
		result.Preference_Competitive= Configuration.ReadBool(segments[1]);
		result.Preference_Adventure= Configuration.ReadBool(segments[2]);
		result.Preference_Brainteaser= Configuration.ReadBool(segments[3]);
		result.Preference_Action= Configuration.ReadBool(segments[4]);
		
		result.Preference_Difficulty_ImpossibleToLose= Configuration.ReadBool(segments[5]);
		result.Preference_Difficulty_Easy= Configuration.ReadBool(segments[6]);
		result.Preference_Difficulty_Medium= Configuration.ReadBool(segments[7]);
		result.Preference_Difficulty_Hard= Configuration.ReadBool(segments[8]);
		result.Preference_Difficulty_ImpossibleToWin= Configuration.ReadBool(segments[9]);
		
		result.Preference_PartnerSkill_NewPlayer= Configuration.ReadBool(segments[10]);
		result.Preference_PartnerSkill_NotSoGood= Configuration.ReadBool(segments[11]);
		result.Preference_PartnerSkill_Average= Configuration.ReadBool(segments[12]);
		result.Preference_PartnerSkill_PrettyGood= Configuration.ReadBool(segments[13]);
		result.Preference_PartnerSkill_InsanelyGood= Configuration.ReadBool(segments[14]);
		
		return result;
	}

	public string SerializeToString()
	{
		
		string result = string.Empty;

		// Fields are written in declaration order, and DeserializeFromString reads them back by
		// position, so the two methods must change together.
		result = Configuration.WriteBool(Preference_Cooperative);
		result += "|" + Configuration.WriteBool(Preference_Competitive);
		result += "|" + Configuration.WriteBool(Preference_Adventure);
		result += "|" + Configuration.WriteBool(Preference_Brainteaser);
		result += "|" + Configuration.WriteBool(Preference_Action);
		
		result += "|" + Configuration.WriteBool(Preference_Difficulty_ImpossibleToLose);
		result += "|" + Configuration.WriteBool(Preference_Difficulty_Easy);
		result += "|" + Configuration.WriteBool(Preference_Difficulty_Medium);
		result += "|" + Configuration.WriteBool(Preference_Difficulty_Hard);
		result += "|" + Configuration.WriteBool(Preference_Difficulty_ImpossibleToWin);
		
		result += "|" + Configuration.WriteBool(Preference_PartnerSkill_NewPlayer);
		result += "|" + Configuration.WriteBool(Preference_PartnerSkill_NotSoGood);
		result += "|" + Configuration.WriteBool(Preference_PartnerSkill_Average);
		result += "|" + Configuration.WriteBool(Preference_PartnerSkill_PrettyGood);
		result += "|" + Configuration.WriteBool(Preference_PartnerSkill_InsanelyGood);

		
		return result;
	}
}

/*
 * Holds one player's name, enabled flag and handicap percentage, along with a multiplier derived
 * from that percentage. The data round-trips through a three-field string separated by '|'. There
 * are factory defaults for the primary player (enabled) and a secondary player (disabled), and a
 * helper that draws a random name not already in use.
 */
using System;
using System.Collections.Generic;

public class PlayerPreferences
{

	public string PlayerName;
	public bool IsEnabled;
	public int HandicapPercent;
    /// <summary>
    /// The Mat.One default holds only until SetHandicapPercent is called. Both factories call it
    /// with 0, which sets the multiplier to zero.
    /// </summary>
    public FInt HandicapPositiveMultiplier = Mat.One; // this is here so that it can be saved on the player preferences during save/load logic - needs to get refreshed after each change

	public PlayerPreferences()
	{
		
	}

	public void SetHandicapPercent(int NewHandicapPercent)
	{
		HandicapPercent = NewHandicapPercent;
		UpdatePositiveHandicapMultiplierFromPercent();
	}

	public void UpdatePositiveHandicapMultiplierFromPercent()
	{
		if (HandicapPercent > 0)
		{
			// Fixed-point arithmetic: 25 gives (100 + 25) / 100 = 1.25. A percent of 0 or less
			// gives zero.
			HandicapPositiveMultiplier = (100 + (FInt)HandicapPercent) / 100;
		}
		else
		{
			HandicapPositiveMultiplier = Mat.Zero;
		}
	}

	public static PlayerPreferences DeserializeFromString(string SerializedString)
	{
		PlayerPreferences result = new PlayerPreferences();

		string[] segments = SerializedString.Split('|');

		result.PlayerName= segments[0];
		result.IsEnabled= Configuration.ReadBool(segments[1]);
		// Going through SetHandicapPercent recomputes the multiplier from the loaded percentage.
		result.SetHandicapPercent(Convert.ToInt32(segments[2]));

		return result;
	}

	public string SerializeToString()
	{
		string result = string.Empty;

		// The name is written as it is, so a name containing '|' would shift the fields when read
		// back.
		result += PlayerName;
		result += "|" + Configuration.WriteBool(IsEnabled);
		result += "|" + HandicapPercent;

		return result;
	}

	public static PlayerPreferences CreateDefaultPrimaryPlayerPreferences()
	{
		PlayerPreferences result = new PlayerPreferences();
		result.IsEnabled= true;
		result.SetHandicapPercent(0);
		return result;
	}

	
	public static PlayerPreferences CreateDefaultSecondaryPlayerPreferences()
	{
		PlayerPreferences result = new PlayerPreferences();
		result.IsEnabled= false;
		result.SetHandicapPercent(0);
		return result;
	}

	public void AssignRandomName(List<PlayerPreferences> ListOfPlayersWithWhichToAvoidNameDuplication)
	{
		string newName = string.Empty;
		bool duplicateNameFound = true;
		int attempts = 0;

		while (duplicateNameFound)
		{
			// Next(1, 7) picks a suffix from 1 to 6 for the localized color key.
			newName = Language.Current.GetValue("Player") + " " + Language.Current.GetValue("BlockColor_"+Configuration.PermanentRandom.Next(1, 7));

			duplicateNameFound = false;

			foreach (PlayerPreferences pp in ListOfPlayersWithWhichToAvoidNameDuplication)
			{
				if (newName == pp.PlayerName)
				{

					duplicateNameFound = true; break;
				}
			}

			++attempts;
			// After 10000 tries the loop gives up and appends an underscore. The name is not
			// checked again after that.
			if (attempts > 10000)
			{
				newName = newName + "_"; break;
			}
		}


		PlayerName = newName;
	}

}

using UnityEngine;

// The map's coach prompts; each shows until the player has tried what it points at.
public static class TrainerController
{
	public static bool shouldDisplayTrainerForCustomizableMode
	{
		get { return PlayerPrefs.GetInt("trainerCustomizableMode", 1) == 1; }
		set { PlayerPrefs.SetInt("trainerCustomizableMode", value ? 1 : 0); }
	}
}

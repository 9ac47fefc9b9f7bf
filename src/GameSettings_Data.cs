using System.Collections.Generic;

/// <summary>
/// Game rules: the monsters' unlock levels and prices and the scare-card chances, read from
/// Resources/Data/GameSettings_Data.json.
/// </summary>
public class GameSettings_Data
{
	public class CharacterSettings
	{
		public GameManager.Characters Character;
		/// <summary>Player level (0-based) from which the monster can be bought.</summary>
		public int UnlockLevel;
		/// <summary>Price in coins.</summary>
		public int Price;
	}

	public List<CharacterSettings> Characters = new List<CharacterSettings>();
	/// <summary>Percent chance that a scare card is offered.</summary>
	public float ScareCardAppearingChance;
	public int NumberOfGamesMinimumBetweenScareCards;

	public static int GetPriceOfCharacter(GameManager.Characters character)
	{
		CharacterSettings settings = GetCharacterSettings(character);
		return settings != null ? settings.Price : 0;
	}

	public static int GetUnlockedLevelOfCharacter(GameManager.Characters character)
	{
		CharacterSettings settings = GetCharacterSettings(character);
		return settings != null ? settings.UnlockLevel : 0;
	}

	/// <summary>
	/// The monster that unlocks at exactly this level, or Characters.Count when none does.
	/// </summary>
	public static GameManager.Characters GetUnlockedCharacterAtLevel(int level)
	{
		foreach (CharacterSettings settings in AssetBundleJSONDataLoader<GameSettings_Data>.Instance.Characters)
		{
			if (settings.UnlockLevel == level)
			{
				return settings.Character;
			}
		}
		return GameManager.Characters.Count;
	}

	private static CharacterSettings GetCharacterSettings(GameManager.Characters character)
	{
		return AssetBundleJSONDataLoader<GameSettings_Data>.Instance.Characters.Find(x => x.Character == character);
	}
}

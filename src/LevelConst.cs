using UnityEngine;

/// <summary>
/// Names and Resources paths of a level's data. A start block's pattern file is
/// GetStartLevelPath(block) + GetStartLevelName(block), e.g. "TCPatterns/StartLevels/TC_Big_Start01";
/// the second word of the name is the block's pattern type ("Big").
/// </summary>
public static class LevelConst
{
	public const string kStartLevelPath = "TCPatterns/StartLevels/";
	private const string kCloneSuffix = "(Clone)";

	/// <summary>
	/// The block's name, without the "(Clone)" an instance gets.
	/// </summary>
	public static string GetStartLevelName( PathComponent ao_Block )
	{
		string name = ao_Block.name;
		if ( name.EndsWith( kCloneSuffix ) )
		{
			name = name.Substring( 0, name.Length - kCloneSuffix.Length );
		}
		return name.Trim();
	}

	public static string GetStartLevelPath( PathComponent ao_Block )
	{
		return kStartLevelPath;
	}
}

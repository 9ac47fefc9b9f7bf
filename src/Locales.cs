using UnityEngine;

/// <summary>
/// The languages a bundle variant can be tagged with, by ISO 639-1 code (the tag "fr" in
/// "Image_Title+fr"), and the device language's code.
/// </summary>
public class Locales
{
	public enum Code
	{
		Unknown,
		en,
		fr,
		de,
		it,
		es,
		ja,
	}

	public static Code FromSystemLanguage(SystemLanguage language)
	{
		switch (language)
		{
			case SystemLanguage.English:
				return Code.en;
			case SystemLanguage.French:
				return Code.fr;
			case SystemLanguage.German:
				return Code.de;
			case SystemLanguage.Italian:
				return Code.it;
			case SystemLanguage.Spanish:
				return Code.es;
			case SystemLanguage.Japanese:
				return Code.ja;
			default:
				return Code.Unknown;
		}
	}
}

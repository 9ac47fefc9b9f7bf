using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Localized strings by key, read from the strings file of the current language
/// (Resources/Localization/&lt;Language&gt;.json, one JSON object of key: text), plus the codes of
/// the current language. A missing key gives the key itself back.
/// </summary>
public class SellariaLocalization
{
	private const string kResourceFolder = "Localization/";
	private const string kDefaultLanguage = "English";
	// Codes of the one language whose strings ship with the game.
	private const string kLanguageCode = "en";
	private const string kCountryCode = "US";
	private const string kCurrencyCode = "USD";

	private static SellariaLocalization _instance;

	private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();
	private readonly string _currentLanguage;

	public static SellariaLocalization Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SellariaLocalization(kDefaultLanguage);
			}
			return _instance;
		}
	}

	/// <summary>
	/// Language name as the menus compare it ("English", "Japanese", ...).
	/// </summary>
	public string CurrentLanguage
	{
		get { return _currentLanguage; }
	}

	private SellariaLocalization(string language)
	{
		_currentLanguage = language;
		TextAsset file = Resources.Load(kResourceFolder + language) as TextAsset;
		if (file == null)
		{
			Debug.LogError("SellariaLocalization - no strings file for " + language);
			return;
		}
		Dictionary<string, string> strings = JsonSerializer.Deserialize<Dictionary<string, string>>(file.text);
		foreach (KeyValuePair<string, string> pair in strings)
		{
			_strings[pair.Key] = pair.Value;
		}
	}

	public string GetValue(string key)
	{
		bool isMissing;
		return GetValue(key, out isMissing);
	}

	/// <summary>
	/// isMissing is set when the current language has no text for the key; the key is returned then.
	/// </summary>
	public string GetValue(string key, out bool isMissing)
	{
		string value = null;
		isMissing = key == null || !_strings.TryGetValue(key, out value);
		return isMissing ? key : value;
	}

	/// <summary>
	/// Whole number with the language's thousands separator, e.g. 12345 gives "12,345".
	/// </summary>
	public string GetFormattedInt(double value)
	{
		return ((long)Math.Round(value)).ToString("#,0", NumberFormatInfo.InvariantInfo);
	}

	/// <summary>
	/// Movies and voice-overs exist in English only.
	/// </summary>
	public bool IsCurrentLanguageMediaSupported()
	{
		return _currentLanguage == kDefaultLanguage;
	}

	public bool IsCurrentLanguageOriental()
	{
		return _currentLanguage == "Japanese" || _currentLanguage == "Korean" || _currentLanguage == "Chinese";
	}

	/// <summary>
	/// Code in the names of the downloaded language assets ("LanguagePack_en").
	/// </summary>
	public string GetCurrentLanguagePackCode()
	{
		return GetISO1LanguageCode();
	}

	public string GetISO1LanguageCode()
	{
		return kLanguageCode;
	}

	public string GetCurrentLanguageCode()
	{
		return GetISO1LanguageCode();
	}

	public string GetLocaleCountry()
	{
		return kCountryCode;
	}

	public string GetCurrencyCode()
	{
		return kCurrencyCode;
	}

	/// <summary>
	/// Roman numeral of a boost level, e.g. 4 gives "IV".
	/// </summary>
	public static string IntToRomanString(int value)
	{
		int[] numbers = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
		string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
		string result = string.Empty;
		for (int i = 0; i < numbers.Length; i++)
		{
			while (value >= numbers[i])
			{
				result += numerals[i];
				value -= numbers[i];
			}
		}
		return result;
	}
}

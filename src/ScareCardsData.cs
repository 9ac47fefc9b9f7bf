/*
 * Stores scare card entries, each pairing a card with three asset names, and finds the first entry
 * that matches a card or its name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScareCardsData : ScriptableObject
{
	[Serializable]
	public class ScareCardInfo
	{
		public ScareCard Name;
		public string ThumbnailAssetName;
		public string FullViewAssetName;
		public string BackViewAssetName;
	}

	public List<ScareCardInfo> ScareCards;

	public ScareCardInfo GetScareCard(ScareCard scareCard)
	{
		// Returns null when no entry matches.
		return ScareCards.Find(x => x.Name == scareCard);
	}

	public ScareCardInfo GetScareCard(string scareCard)
	{
		return ScareCards.Find(x => x.Name.ToString() == scareCard);
	}
}

using System.Collections.Generic;

/// <summary>
/// The store's catalogue (boosts, coin-priced items, coin packs), read from
/// Resources/Data/Store_Data.json.
/// </summary>
public class Store_Data
{
	public class JSONTabBoost
	{
		/// <summary>One level of a boost.</summary>
		public class JSONLevel
		{
			public string TitleKey;
			public string DescriptionKey;
			/// <summary>Price in coins; 0 means the level is given when unlocked.</summary>
			public int Price;
			/// <summary>Player level (0-based) at which the level unlocks.</summary>
			public int UnlockLevel;
		}

		/// <summary>A boost; the items are in PowerupType order.</summary>
		public class JSONItem
		{
			/// <summary>The PowerupType name.</summary>
			public string TypeName;
			public string Icon;
			public List<JSONLevel> Levels = new List<JSONLevel>();
		}

		public List<JSONItem> Items = new List<JSONItem>();
	}

	public class JSONTabItems
	{
		/// <summary>An item bought with coins.</summary>
		public class JSONItem
		{
			/// <summary>The StoreItemCapsule.ItemType name.</summary>
			public string TypeName;
			public string TitleStringKey;
			public string Icon;
			public int ItemQuantity;
			public int CoinCost;
		}

		public List<JSONItem> Items = new List<JSONItem>();
	}

	public class JSONTabIAP
	{
		/// <summary>A coin pack sold through the app store.</summary>
		public class JSONItem
		{
			/// <summary>Product ID at the app store.</summary>
			public string StoreId;
			public string TitleStringKey;
			public string Icon;
			public int CoinsQuantity;
			/// <summary>Price shown until the app store gives its own.</summary>
			public float DefaultPrice;
		}

		public List<JSONItem> Items = new List<JSONItem>();
	}

	public JSONTabBoost TabBoosts = new JSONTabBoost();
	public JSONTabItems TabItems = new JSONTabItems();
	public JSONTabIAP TabIAP = new JSONTabIAP();
}

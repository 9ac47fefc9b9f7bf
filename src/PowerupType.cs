/// <summary>
/// The boosts, in the order of the store's boost items (Store_Data.TabBoosts.Items) and of
/// PlayerData.BoostUnlockLevel. Count is only a size; None is no boost.
/// </summary>
public enum PowerupType
{
	Magnet = 0,
	Invulnerability,
	BigCoin,
	TimeBonus,
	CoinMultiplier,
	SpeedBoost,
	Count,
	None
}

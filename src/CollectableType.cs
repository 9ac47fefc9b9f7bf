/// <summary>
/// What a collectable gives. The boost values share their names and numbers with PowerupType, so a
/// value indexes the boost tables too; ScareCard comes after them. Count is only a size.
/// </summary>
public enum CollectableType
{
	Magnet = 0,
	Invulnerability,
	BigCoin,
	TimeBonus,
	CoinMultiplier,
	SpeedBoost,
	ScareCard,
	Count
}

using System;
using UnityEngine;

/// <summary>
/// The hero's pick-up side: coins and power-ups that touch the hero come here. A power-up runs on
/// its timer until it runs out or EndPowerup stops it; one runs at a time. While the Magnet runs,
/// coins near the hero are pulled in.
/// </summary>
public class Collector : MonoBehaviour
{
	public const float kPowerupBaseDuration		= 10.0f;
	public const float kPowerupDurationPerLevel	= 2.0f;
	public const int kBigCoinValue				= 10;
	public const float kTimeBonusSeconds		= 5.0f;
	public const int kCoinMultiplierValue		= 2;
	public const float kMagnetRange				= 5.0f;
	public const float kMagnetPullSpeed			= 30.0f;

	private PowerupType _activePowerupType = PowerupType.None;
	private GameTimer _activePowerupTimer = new GameTimer(kPowerupBaseDuration);

	/// <summary>
	/// While true the running power-up's timer does not run (Chase Archie pauses it during a ride).
	/// </summary>
	public bool IsPaused;

	public PowerupType ActivePowerupType
	{
		get { return _activePowerupType; }
	}

	public GameTimer ActivePowerupTimer
	{
		get { return _activePowerupTimer; }
	}

	/// <summary>
	/// Gives a hero what it is missing of its body (a rigidbody and a trigger capsule that touches obstacles and
	/// pick-ups) and of its collector, which it returns.
	/// </summary>
	public static Collector AddHeroBody(GameObject hero)
	{
		if (hero.GetComponent<Rigidbody>() == null)
			hero.AddComponent<Rigidbody>();
		if (hero.GetComponent<Collider>() == null)
		{
			CapsuleCollider body = hero.AddComponent<CapsuleCollider>();
			body.isTrigger = true;
			body.center = Vector3.up;
		}
		Collector collector = hero.GetComponent<Collector>();
		return collector != null ? collector : hero.AddComponent<Collector>();
	}

	/// <summary>
	/// Adds coins to the run, doubled while the coin multiplier runs.
	/// </summary>
	public void CollectCoins(int count)
	{
		if (_activePowerupType == PowerupType.CoinMultiplier)
			count *= kCoinMultiplierValue;

		GameData.Instance.AddCoins(count);
	}

	/// <summary>
	/// A collectable of the given type was touched: a scare card is won, a big coin or a time bonus
	/// is given at once, any other power-up starts for its boost level's duration.
	/// </summary>
	public void CollectPowerup(CollectableType type)
	{
		if (type == CollectableType.ScareCard)
		{
			GameData.Instance.AddRandomScareCard();
			return;
		}

		PowerupType powerup;
		if (!Enum.TryParse(type.ToString(), out powerup) || powerup == PowerupType.None)
			return;

		switch (powerup)
		{
			case PowerupType.BigCoin:
				CollectCoins(kBigCoinValue);
				return;

			case PowerupType.TimeBonus:
				if (ToxicityChallengeGameManager.Instance != null)
					ToxicityChallengeGameManager.Instance.AddTime(kTimeBonusSeconds);
				else if (ChaseArchieGameManager.Instance != null)
					ChaseArchieGameManager.Instance.AddTime(kTimeBonusSeconds);
				return;
		}

		if (_activePowerupType != PowerupType.None)
			EndPowerup(_activePowerupType);

		int level = 0;
		int index = (int)type;
		if (index < GameData.Instance.CurrentPlayerData.BoostUnlockLevel.Count)
			level = Mathf.Max(GameData.Instance.CurrentPlayerData.BoostUnlockLevel[index], 0);

		_activePowerupType = powerup;
		_activePowerupTimer.Restart(kPowerupBaseDuration + kPowerupDurationPerLevel * level);
	}

	/// <summary>
	/// Stops the given power-up if it is the one running.
	/// </summary>
	public void EndPowerup(PowerupType type)
	{
		if (_activePowerupType != type || type == PowerupType.None)
			return;

		_activePowerupType = PowerupType.None;
	}

	private void Update()
	{
		if (GameFlowManager.IsPaused() || IsPaused || _activePowerupType == PowerupType.None)
			return;

		if (_activePowerupType == PowerupType.Magnet)
			PullCoins();

		if (_activePowerupTimer.UpdateTimer(Time.deltaTime))
			EndPowerup(_activePowerupType);
	}

	/// <summary>
	/// The Magnet: coins within its range move toward the hero, whose touch collects them.
	/// </summary>
	private void PullCoins()
	{
		foreach (Collectable coin in FindObjectsOfType(typeof(Collectable)))
		{
			if (coin.IsCoin && Vector3.Distance(coin.transform.position, transform.position) < kMagnetRange)
				coin.transform.position = Vector3.MoveTowards(coin.transform.position, transform.position, kMagnetPullSpeed * Time.deltaTime);
		}
	}
}

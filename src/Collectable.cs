using UnityEngine;

/// <summary>
/// A coin (CoinCount above 0) or a collectable of a type (a boost or a scare card) on the track.
/// The hero's Collector takes it on touch and it hides until its next Reinit. A boost or scare
/// card only shows while CollectablesActiveDelegate allows it (the game hides them while a boost
/// runs).
/// </summary>
public class Collectable : PickableItem
{
	public delegate bool CollectablesActive();

	/// <summary>
	/// Asked each frame whether typed collectables may show; none set means they may.
	/// </summary>
	public static CollectablesActive CollectablesActiveDelegate;

	public CollectableType Type = CollectableType.Magnet;
	public int CoinCount;

	private bool mb_Collected;
	private bool mb_Visible = true;

	public bool IsCoin
	{
		get { return CoinCount > 0; }
	}

	public override void Reinit()
	{
		base.Reinit();
		mb_Collected = false;
		SetVisible( true );
	}

	private void Update()
	{
		if ( mb_Collected || IsCoin )
		{
			return;
		}
		SetVisible( CollectablesActiveDelegate == null || CollectablesActiveDelegate() );
	}

	private void OnTriggerEnter( Collider other )
	{
		if ( mb_Collected || !mb_Visible )
		{
			return;
		}

		Collector collector = FindCollector( other.transform );
		if ( collector == null )
		{
			return;
		}

		if ( IsCoin )
		{
			collector.CollectCoins( CoinCount );
		}
		else
		{
			collector.CollectPowerup( Type );
		}
		mb_Collected = true;
		SetVisible( false );
	}

	private static Collector FindCollector( Transform ao_Transform )
	{
		for ( Transform t = ao_Transform; t != null; t = t.parent )
		{
			Collector collector = t.GetComponent<Collector>();
			if ( collector != null )
			{
				return collector;
			}
		}
		return null;
	}

	private void SetVisible( bool ab_Visible )
	{
		if ( mb_Visible == ab_Visible )
		{
			return;
		}
		mb_Visible = ab_Visible;
		foreach ( Renderer renderer in GetComponentsInChildren<Renderer>() )
		{
			renderer.enabled = ab_Visible;
		}
	}
}

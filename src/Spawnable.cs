using UnityEngine;

/// <summary>
/// Base of the pooled objects placed on the track. Preload runs once when the pool makes an
/// instance; Reinit runs each time the instance is put to use.
/// </summary>
public class Spawnable : MonoBehaviour
{
	private Transform mo_CachedTransform;

	public Transform CachedTransform
	{
		get
		{
			if ( mo_CachedTransform == null )
			{
				mo_CachedTransform = transform;
			}
			return mo_CachedTransform;
		}
	}

	public virtual void Awake()
	{
		mo_CachedTransform = transform;
	}

	/// <summary>
	/// Puts the object back in its starting state.
	/// </summary>
	public virtual void Reinit()
	{
	}

	/// <summary>
	/// One-time set-up of a new instance.
	/// </summary>
	public virtual void Preload()
	{
	}
}

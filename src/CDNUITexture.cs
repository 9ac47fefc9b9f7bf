using System;
using UnityEngine;

/// <summary>
/// A CDN asset that is a texture, shown by the UITexture on the same object once its bundle loads.
/// </summary>
public class CDNUITexture : CDNAssetInfo
{
	/// <summary>
	/// The UITexture on this object, found (or, as a required component, added) in Awake.
	/// </summary>
	protected UITexture _texture;

	protected override Type OwnType
	{
		get { return typeof(Texture2D); }
	}

	protected override void Awake()
	{
		_texture = GetComponent<UITexture>();
		if (_texture == null)
		{
			_texture = gameObject.AddComponent<UITexture>();
		}
		base.Awake();
	}

	public override void LoadCurrentAsset(UnityEngine.Object newAsset)
	{
		_texture.mainTexture = newAsset as Texture;
	}
}

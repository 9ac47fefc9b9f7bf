using System.Collections;
using UnityEngine;

/// <summary>
/// Puts the texture of a local or CDN bundle into a UITexture, then activates an object (the one
/// that shows it). The object is activated after a failed load too, with the texture it had.
/// </summary>
public class CDNUITextureSetter
{
	private string _imageName;
	private string _objectName;
	private UITexture _target;
	private GameObject _objectToActivate;
	private bool _isDone;

	public CDNUITextureSetter(string imageName, string objectName, UITexture target)
		: this(imageName, objectName, target, null)
	{
	}

	public CDNUITextureSetter(string imageName, string objectName, UITexture target, GameObject objectToActivate)
	{
		_imageName = imageName;
		_objectName = objectName;
		_target = target;
		_objectToActivate = objectToActivate;
	}

	/// <summary>
	/// Loads the bundle named after the image and ends once the texture is set (or the load failed).
	/// </summary>
	public IEnumerator LoadTextureAsync()
	{
		_isDone = false;
		UnityService<BundleDownloadManager>.Instance.LoadBundle(_imageName, false, OnTextureLoaded, OnTextureLoadFailed, null);
		while (!_isDone)
		{
			yield return null;
		}

		if (_objectToActivate != null)
		{
			_objectToActivate.SetActive(true);
		}
	}

	private void OnTextureLoaded(BundleInfo bundleInfo, object customData)
	{
		Texture texture = bundleInfo.Asset as Texture;
		if (texture != null && _target != null)
		{
			_target.mainTexture = texture;
		}
		else if (texture == null)
		{
			Debug.LogWarning("CDNUITextureSetter - " + _objectName + ": bundle " + bundleInfo.Name + " holds no texture");
		}

		bundleInfo.UnloadBundle(false);
		_isDone = true;
	}

	private void OnTextureLoadFailed(BundleInfo bundleInfo, BundleInfo.ErrorCode errorCode, string error, object customData)
	{
		Debug.LogWarning("CDNUITextureSetter - " + _objectName + ": " + _imageName + " not loaded (" + errorCode + ") " + error);
		_isDone = true;
	}
}

// Stand-in for the studio's native audio-route listener. Unplugged headphones are the native
// callback OnAudioDeviceUnplugged, which the Host delivers with `send OBJECT OnAudioDeviceUnplugged`
// to the object carrying this component.
using System;
using UnityEngine;

/// <summary>
/// Calls mo_OnAudioDeviceUnpluggedMethod when headphones are unplugged.
/// </summary>
public class AudioRouteChange : MonoBehaviour
{
	public Action mo_OnAudioDeviceUnpluggedMethod;

	/// <summary>
	/// Native callback: the audio device was unplugged.
	/// </summary>
	public void OnAudioDeviceUnplugged()
	{
		if (mo_OnAudioDeviceUnpluggedMethod != null)
			mo_OnAudioDeviceUnpluggedMethod();
	}
}

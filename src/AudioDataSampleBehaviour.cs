using System;
using UnityEngine;

/// <summary>
/// Marks a sample in the AudioManagerConfig prefab: AudioManagerData makes each of these a sample of
/// the group that its GameObject stands for. AudioSourceRef is the template AudioSource (clip, loop,
/// volume ...); AudioSourceRefBundlePath names the bundle that holds it when it is not in the build,
/// and its last segment is then the sample's name.
/// </summary>
public class AudioDataSampleBehaviour : MonoBehaviour
{
	public AudioSource AudioSourceRef;

	public string AudioSourceRefBundlePath;
}

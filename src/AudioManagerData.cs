/*
 * Builds an in-memory tree of audio nodes that mirrors this GameObject's hierarchy. Each child
 * transform becomes an AudioDataGroup keyed by its name, and each AudioDataSampleBehaviour on an
 * object becomes an AudioDataSample in that object's group. The tree is built once, by Awake or by
 * the first GetAudioNode call, whichever comes first. It is then initialised with TraverseInit,
 * and OnDestroy runs TraverseDestroy over it. Lookups walk the tree one path segment at a time.
 */
using System;
using UnityEngine;

public class AudioManagerData : MonoBehaviour
{
	protected AudioNode _rootNode;

	public AudioNode AudioRootNode
	{
		get
		{
			return this._rootNode;
		}
	}

	private void Awake()
	{
		// The root group has an empty path and no parent; a lookup before Awake has built it already.
		if (this._rootNode == null)
		{
			this._rootNode = this.GetGroupFromGameObject(base.gameObject, string.Empty, null);
			this._rootNode.TraverseInit();
		}
	}

	private void OnDestroy()
	{
		this._rootNode.TraverseDestroy();
	}

	private void Update()
	{
	}
	
	public AudioNode GetAudioNode(string fullName)
	{
		if (this._rootNode == null)
		{
			this._rootNode = this.GetGroupFromGameObject(base.gameObject, string.Empty, null);
			this._rootNode.TraverseInit();
		}
		// Both '/' and '.' split the path: "SFX/Game" walks from the root to Childs["SFX"], then
		// to Childs["Game"]. Any missing segment returns null.
		string[] segments = fullName.Replace('/', '.').Split(new char[]{'.'});
		int i = 0;
		AudioNode node = this.AudioRootNode;
		for (; i < segments.Length; i++)
		{
			if (!node.Childs.TryGetValue(segments[i], out node))
			{
				node = null;
				break;
			}
		}
		return node;
	}

	private AudioDataGroup GetGroupFromGameObject(GameObject groupObject, string path, AudioDataGroup parent)
	{
		AudioDataGroup audioDataGroup = new AudioDataGroup();
		audioDataGroup.Parent = parent;
		foreach (Transform child in groupObject.transform)
		{
			// Paths grow from the empty root path, so the group for root child SFX and its child
			// Game gets the path ".SFX.Game".
			audioDataGroup.Childs.Add(child.name, this.GetGroupFromGameObject(child.gameObject, path + "." + child.name, audioDataGroup));
		}
		foreach (AudioDataSampleBehaviour audioDataSampleBehaviour in groupObject.GetComponents<AudioDataSampleBehaviour>())
		{
			// Each sample is listed twice in its group: in Childs under SampleName for lookups,
			// and in Samples.
			AudioDataSample audioDataSample = new AudioDataSample(audioDataSampleBehaviour.AudioSourceRef, audioDataSampleBehaviour.AudioSourceRefBundlePath, groupObject, path);
			audioDataSample.Parent = audioDataGroup;
			audioDataGroup.Childs.Add(audioDataSample.SampleName, audioDataSample);
			audioDataGroup.Samples.Add(audioDataSample);
		}
		return audioDataGroup;
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node of the audio tree that AudioManagerData builds from its hierarchy: a group
/// (AudioDataGroup) or a sample (AudioDataSample). Childs are keyed by name, so a node is found by
/// a path such as "SFX.UI.Tally.XPBar". Volume is the node's own factor; what a sample is heard at
/// is its Volume times the Volume of every parent up to the root.
/// </summary>
public abstract class AudioNode
{
	private float _volume = 1f;

	private AudioNode _parent;

	private Dictionary<string, AudioNode> _childs = new Dictionary<string, AudioNode>();

	public AudioNode Parent
	{
		get
		{
			return this._parent;
		}
		set
		{
			this._parent = value;
		}
	}

	public Dictionary<string, AudioNode> Childs
	{
		get
		{
			return this._childs;
		}
	}

	/// <summary>
	/// The node's own factor. Setting it pushes the new volume at once to every sample playing below.
	/// </summary>
	public float Volume
	{
		get
		{
			return this._volume;
		}
		set
		{
			this._volume = value;
			this.TraverseUpdateVolume();
		}
	}

	/// <summary>
	/// This node's Volume times all its parents' Volume. For example, root 1, SFX 0.5 and a sample
	/// at 0.8 give 0.4.
	/// </summary>
	public float GetFinalVolume()
	{
		return (this._parent != null) ? this._volume * this._parent.GetFinalVolume() : this._volume;
	}

	public abstract void Play();

	public virtual void Stop()
	{
		this.TraverseStop();
	}

	/// <summary>
	/// True when this node or any node below it is playing.
	/// </summary>
	public virtual bool IsPlaying()
	{
		foreach (AudioNode child in this._childs.Values)
		{
			if (child.IsPlaying())
			{
				return true;
			}
		}
		return false;
	}

	public virtual void TraverseInit()
	{
		foreach (AudioNode child in this._childs.Values)
		{
			child.TraverseInit();
		}
	}

	public virtual void TraverseStop()
	{
		foreach (AudioNode child in this._childs.Values)
		{
			child.TraverseStop();
		}
	}

	/// <summary>
	/// Releases the sound data of every sample below that came from a bundle; they load again when
	/// next wanted.
	/// </summary>
	public virtual void TraverseUnload()
	{
		foreach (AudioNode child in this._childs.Values)
		{
			child.TraverseUnload();
		}
	}

	public virtual void TraverseDestroy()
	{
		foreach (AudioNode child in this._childs.Values)
		{
			child.TraverseDestroy();
		}
	}

	public virtual void TraverseUpdateVolume()
	{
		foreach (AudioNode child in this._childs.Values)
		{
			child.TraverseUpdateVolume();
		}
	}
}

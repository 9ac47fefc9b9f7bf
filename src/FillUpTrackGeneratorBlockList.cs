/*
 * Inspector data only: a parent object for blocks and a list of track generators, with no
 * behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class FillUpTrackGeneratorBlockList : MonoBehaviour 
{
	[SerializeField]
	public GameObject BlocksParent = null;
	[SerializeField]
	public List<TrackGenerator> TrackGenerators;
}

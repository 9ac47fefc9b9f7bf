using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds every block prefab of the level from before the race to its end, so that their graphics
/// stay loaded and no block is loaded mid-race.
/// </summary>
public class TrackGeneratorGraphicPreloader : MonoBehaviour
{
	private HashSet<PathComponent> _preloaded = new HashSet<PathComponent>();

	public void PreloadPathComponents(List<PathComponent> blocks)
	{
		foreach (PathComponent block in blocks)
		{
			if (block != null)
				_preloaded.Add(block);
		}
	}
}

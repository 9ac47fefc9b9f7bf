using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character's named particle effects (Smack, ...): each is a ParticleSystem on a child object of
/// that name.
/// </summary>
public class ParticleDictionary : MonoBehaviour
{
	private Dictionary<string, ParticleSystem> _particles;

	public void Play(string particleName)
	{
		if (_particles == null)
		{
			_particles = new Dictionary<string, ParticleSystem>();
			foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
			{
				_particles[particles.gameObject.name] = particles;
			}
		}

		ParticleSystem system;
		if (_particles.TryGetValue(particleName, out system) && system != null)
		{
			system.Play();
		}
	}
}

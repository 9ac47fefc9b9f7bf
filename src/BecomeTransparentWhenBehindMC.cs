using UnityEngine;

/// <summary>
/// Hides a piece of scenery while it stands between the camera and the hero, so the hero stays in
/// view. The game sets the camera and hero transforms for the scene.
/// </summary>
public class BecomeTransparentWhenBehindMC : MonoBehaviour
{
	public static Transform sCameraTransform;
	public static Transform sMainCharacterTransform;

	[SerializeField] private float _radius = 1.5f;

	private Renderer _renderer;

	private void Update()
	{
		if (sCameraTransform == null || sMainCharacterTransform == null)
			return;

		if (_renderer == null)
		{
			_renderer = GetComponent<Renderer>();
			if (_renderer == null)
				return;
		}

		Vector3 toHero = sMainCharacterTransform.position - sCameraTransform.position;
		Vector3 toMe = transform.position - sCameraTransform.position;
		float heroDistance = toHero.magnitude;
		bool inTheWay = false;
		if (heroDistance > 0.0f)
		{
			Vector3 direction = toHero / heroDistance;
			float along = Vector3.Dot(toMe, direction);
			inTheWay = along > 0.0f && along < heroDistance && (toMe - direction * along).magnitude < _radius;
		}

		if (_renderer.enabled == inTheWay)
			_renderer.enabled = !inTheWay;
	}
}

using UnityEngine;

/// <summary>
/// The Toxicity Challenge camera: it follows its target (the hero's model) from behind, and frames
/// the hero from the front once the run is won (WinCam) or from above once it is lost (FailCam).
/// </summary>
public class ToxicityChallengeCamera : MonoBehaviour
{
	public enum CameraStates
	{
		Follow = 0,
		WinCam,
		FailCam,
	}

	private const float kFollowSharpness = 6.0f;
	private const float kLookHeight = 1.0f;
	private static readonly Vector3 kFollowOffset = new Vector3(0.0f, 5.0f, -8.0f);
	private static readonly Vector3 kWinOffset = new Vector3(0.0f, 2.5f, 6.0f);
	private static readonly Vector3 kFailOffset = new Vector3(0.0f, 9.0f, -4.0f);

	private static ToxicityChallengeCamera sInstance;

	private Transform _target;
	private ToxicityChallengeMC _mc;

	public CameraStates CameraState = CameraStates.Follow;

	/// <summary>
	/// What the camera looks at (the hero's model).
	/// </summary>
	public Transform Target
	{
		get { return _target; }
		set { _target = value; }
	}

	/// <summary>
	/// The hero, whose facing orients the camera.
	/// </summary>
	public ToxicityChallengeMC MC
	{
		get { return _mc; }
		set { _mc = value; }
	}

	/// <summary>
	/// The scene's camera; one is made when the scene has none.
	/// </summary>
	public static ToxicityChallengeCamera Instance
	{
		get
		{
			if (sInstance == null)
				sInstance = new GameObject("ToxicityChallengeCamera").AddComponent<ToxicityChallengeCamera>();
			return sInstance;
		}
	}

	private void Awake()
	{
		sInstance = this;
	}

	private void OnDestroy()
	{
		if (sInstance == this)
			sInstance = null;
	}

	/// <summary>
	/// Back to following, placed behind the target at once.
	/// </summary>
	public void StartGame()
	{
		CameraState = CameraStates.Follow;
		if (Target != null)
			Place(1.0f);
	}

	private void LateUpdate()
	{
		if (Target == null)
			return;

		Place(Mathf.Clamp01(kFollowSharpness * Time.deltaTime));
	}

	private void Place(float blend)
	{
		Vector3 offset = CameraState == CameraStates.WinCam ? kWinOffset : (CameraState == CameraStates.FailCam ? kFailOffset : kFollowOffset);
		Quaternion facing = MC != null ? MC.transform.rotation : Target.rotation;
		Vector3 wanted = Target.position + facing * offset;

		transform.position = Vector3.Lerp(transform.position, wanted, blend);
		Vector3 look = Target.position + Vector3.up * kLookHeight - transform.position;
		if (look.sqrMagnitude > 0.0f)
			transform.rotation = Quaternion.LookRotation(look);
	}
}

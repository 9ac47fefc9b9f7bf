using UnityEngine;

/// <summary>
/// Added to a character model shown in the menus: now and then it makes the model's Animator play
/// one of its idle breaks (trigger "IdleBreak", with the variant in the int "IdleBreakIndex").
/// </summary>
public class IdleBreakController : MonoBehaviour
{
	private const string kIdleBreakTrigger = "IdleBreak";
	private const string kIdleBreakIndex = "IdleBreakIndex";
	private const int kIdleBreakCount = 3;
	private const float kMinDelay = 5.0f;
	private const float kMaxDelay = 10.0f;

	private Animator _animator;
	private Timer _delay = new Timer();

	private void Start()
	{
		_animator = GetComponentInChildren<Animator>();
		_delay.Start(Random.Range(kMinDelay, kMaxDelay));
	}

	private void Update()
	{
		_delay.Update(Time.deltaTime);
		if (_delay.IsDone() && _animator != null)
		{
			_animator.SetInteger(kIdleBreakIndex, Random.Range(0, kIdleBreakCount));
			_animator.SetTrigger(kIdleBreakTrigger);
			_delay.Start(Random.Range(kMinDelay, kMaxDelay));
		}
	}
}

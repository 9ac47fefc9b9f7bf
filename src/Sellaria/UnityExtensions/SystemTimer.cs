using UnityEngine;

namespace Sellaria.UnityExtensions
{
	/// <summary>
	/// Countdown on Time.realtimeSinceStartup: it needs no Update and runs while the game is paused
	/// (PopupSaveMe counts down over a paused run).
	/// </summary>
	public class SystemTimer
	{
		private float _endTime;

		public void Start(float duration)
		{
			_endTime = Time.realtimeSinceStartup + duration;
		}

		public float GetTimeLeft()
		{
			return Mathf.Max(0.0f, _endTime - Time.realtimeSinceStartup);
		}

		public bool IsDone()
		{
			return Time.realtimeSinceStartup >= _endTime;
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Toxicity Challenge tutorial (difficulty 0): its screens open one after the other as the run's
/// track progress reaches each one's trigger; once the run is over, the screens left open in turn
/// (the last ones confirm the tutorial's end).
/// </summary>
public class TC_TutorialManager : ManagerSingleton<TC_TutorialManager>
{
	[SerializeField] private List<GenericTutorialScreen> _screens = new List<GenericTutorialScreen>();

	private int _nextScreen;
	private bool _isRunning;

	public void StartTutorial()
	{
		if (_screens == null || _screens.Count == 0)
		{
			_screens = new List<GenericTutorialScreen>();
			foreach (Object screen in FindObjectsOfType(typeof(GenericTutorialScreen)))
				_screens.Add((GenericTutorialScreen)screen);
		}
		_screens.Sort(delegate(GenericTutorialScreen a, GenericTutorialScreen b) { return a.TriggerProgress.CompareTo(b.TriggerProgress); });

		_nextScreen = 0;
		_isRunning = true;
	}

	private void Update()
	{
		if (!_isRunning || _nextScreen >= _screens.Count)
			return;

		GenericTutorialScreen screen = _screens[_nextScreen];
		if (screen == null || screen.IsDone)
		{
			_nextScreen++;
			return;
		}

		bool reached = ManagerSingleton<TC_HUDData>.Instance.TrackProgressionRatio >= screen.TriggerProgress || ManagerSingleton<GameManager>.Instance.IsGameEnd;
		if (!screen.IsShown && !GameFlowManager.IsPaused() && reached)
			screen.Show();
	}
}

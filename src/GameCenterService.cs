/*
 * Starts the AGS client, polls from Update for the player and for achievement data, and queues
 * achievement progress and leaderboard scores. Report calls keep only the best value per platform
 * ID in two dictionaries, which the Send methods then use. When a send finds no logged-in player,
 * or for achievements no successful request yet, a flag makes Update replay it on a later
 * logged-in frame. IDs come from the GameCenterData asset, with the release or test column chosen
 * once in the constructor. Request timers set to float.MaxValue pause polling until a failure
 * handler schedules a retry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameCenterService : UnityService<GameCenterService>, IUnityService {
    public delegate void OnPlayerChangedDelegate(string oldID, string newID);
    /// <summary>
    /// Invoked from Update with the previous and new player ID when they differ.
    /// </summary>
    public OnPlayerChangedDelegate OnPlayerChanged = null;

    /// <summary>
    /// Seconds to wait before asking for achievements again after a failed request.
    /// </summary>
    private const float _kAchievementsRetryTime = 10.0f;
    public delegate void OnAchievementsLoadedDelegate(List<GameCenterAchievement> achievements);
    public OnAchievementsLoadedDelegate OnAchievementsLoaded = null;
    
    private const float _kLeaderboardsRetryTime = 10.0f;
    public delegate void OnLeaderboardsLoadedDelegate(List<GameCenterLeaderboard> leaderboards);
    public OnLeaderboardsLoadedDelegate OnLeaderboardsLoaded = null;
    
    /// <summary>
    /// Seconds before the same leaderboard's scores are asked for again after a failure.
    /// </summary>
    private const float _kScoresRetryTime = 5.0f;
    public delegate void OnScoresLoadedDelegate();
    public OnScoresLoadedDelegate OnScoresLoaded = null;
    
    public bool IsLogged
    {
        // Logged in means a non-empty _playerID, which starts as null.
        get { return (!string.IsNullOrEmpty(_playerID)); }
    }
    
    public List<GameCenterAchievement> Achievements
    {
        get { return _achievements; }
    }
    
    public List<GameCenterLeaderboard> Leaderboards
    {
        get { return _leaderboards; }
    }
    
    public List<GameCenterScore> Scores
    {
        get { return _scores; }
    }

    private bool _useReleaseIDs;
    private bool agsAchievement;
	public GameCenterService() {
		// If the asset is missing or not a GameCenterData, the field is null and every Get...Info
		// lookup returns false.
		_gameCenterData = Resources.Load("Services/GameCircleData") as GameCenterData;

		// Read once; every lookup below compares and returns IDs from the release or test column
		// accordingly.
		_useReleaseIDs = BuildConfig_Data.Instance.UseReleaseGameCenterIDs;
    }
	
	public override void Start() {
		// Subscribed before the launch check, so these handlers are attached whether or not Init
		// runs below.
		AGSAchievementsClient.RequestAchievementsFailedEvent += RequestAchievementsFailedEvent;
		AGSAchievementsClient.RequestAchievementsSucceededEvent += OnRequestAchievementsSucceededEvent;
		// Client init is skipped only on a first launch without internet.
		if ((GameData.Instance.CurrentPlayerData.LaunchCount != 1) || GUIHelper.CheckInternetAvailability(true))
		{
			Debug.Log("Zalvono : GameCenterService Service Start");
			// Attached before Init so the handlers are in place when the client reports its state.
			AGSClient.ServiceReadyEvent += new Action(serviceReadyHandler);
			AGSClient.ServiceNotReadyEvent += new Action<string>(serviceNotReadyHandler);
			bool devOverride = false;
			bool enableAIV   = false;
			bool enableBetaLogging = true;
			// Arguments in order: dev override off, AIV off, beta logging on;
			// serviceNotReadyHandler passes the same values.
			AGSClient.Init(devOverride, enableAIV, enableBetaLogging);
		}
	}
	
	/// <summary>
	/// Static, so all instances share it; set true only by a successful achievements request, and
	/// SendAchievements posts nothing until then.
	/// </summary>
	static bool isInit = false;
	void serviceNotReadyHandler(string error) {
        Debug.Log("Zalvono : GameCenterService Service is not ready");
        
		// Calls Init again with the same flags each time the client reports not ready.
		AGSClient.Init(false, false, true);
    }
    
    void serviceReadyHandler() {
		Debug.Log ("Zalvono : GameCenterService Service is ready ");
    }
    
	public void AuthenticatePlayer() {
	}
	
	public void ShowAchievementsScreen() {
	}

	public override void Update() {
	    // Player check interval: every 0.5 s while no player ID is known, every 5 s once one is.
	    if (Time.time > _nextPlayerChangedCheck) {
			string newID = _playerID;
			if (newID != _playerID) {
				string oldID = _playerID;
				_playerID = newID;
				
				if (OnPlayerChanged != null)
					OnPlayerChanged(oldID, _playerID);
			}

	    if (string.IsNullOrEmpty(_playerID))
			{
			    _nextPlayerChangedCheck = Time.time + 0.5f; // Check every half second
			}
	    else {
			    _nextPlayerChangedCheck = Time.time + 5.0f; // Check every 5 seconds
			}
		}
	
		// Each Update* call checks its own timer, so calling them every frame only triggers work
		// once that time has passed.
		if (IsLogged) {
			UpdateAchievements();
			UpdateLeaderboards();
			UpdateScores();
			
			// These flags are set by a send that could not go out; the send is replayed once, on
			// the next Update that sees IsLogged.
			if (_sendAchievementsOnNextLogin)
			{
				SendAchievements();
				_sendAchievementsOnNextLogin = false;
			}
			if (_sendScoresOnNextLogin)
			{
				SendScores();
				_sendScoresOnNextLogin = false;
			}
		}	
		// Runs regardless of login; if both conditions hold, the second UpdateAchievements call in
		// the frame finds the timer at float.MaxValue and requests nothing.
		if (agsAchievement) {
			UpdateAchievements();
		}
	}
	
	/// <summary>
	/// Achievements first, then scores; each sets its own replay flag when it cannot go out.
	/// </summary>
	public void SendAchievementsAndScores() {
		SendAchievements();
		SendScores();
	}

	/// <summary>
	/// Pending achievement progress keyed by platform ID as a 0..1 fraction; SendAchievements
	/// scales it by 100 when posting.
	/// </summary>
	Dictionary<string, float> 	_achievementsToPost = new Dictionary<string, float>();
	bool						_sendAchievementsOnNextLogin = false;

		/// <summary>
		/// 0 makes the first eligible Update ask at once; float.MaxValue blocks further requests
		/// until a failure handler resets it.
		/// </summary>
		float					_askAchievementsTime = 0.0f;
		List<GameCenterLeaderboard>	_leaderboards = null;
		
		void UpdateScores() {
			// Needs loaded leaderboards and an unfetched index; _askNextScore is the next
			// leaderboard's position, and the timer is shared with UpdateLeaderboards.
			if ((Time.time > _askLeaderboardsTime) && (_leaderboards != null) && (_askNextScore < _leaderboards.Count)) {
	
				_askLeaderboardsTime = float.MaxValue;
		    }
		}

		void OnScoresLoadedCallback(List<GameCenterScore> scores) {
			GameCenterScore HighestScore = null;
			// Because the comparison uses >=, the last of several equal values wins; an empty list
			// adds nothing to _scores.
			long HighestScoreValue = long.MinValue;
			foreach (var score in scores)
			{
				if (score.value >= HighestScoreValue)
				{
					HighestScore = score;
					HighestScoreValue = score.value;
				}
			}
			if (HighestScore != null)
				_scores.Add(HighestScore);
			
			// Advances whatever the result and reopens the shared timer 0.1 s later; with 3
			// leaderboards, the third callback makes _askNextScore 3 and fires OnScoresLoaded.
			_askNextScore ++;
			_askLeaderboardsTime = Time.time + 0.1f;	// small delay here, just in case
			
			if ((_askNextScore == _leaderboards.Count) && (OnScoresLoaded != null))
				OnScoresLoaded();
		}
		
		void OnScoresFailedCallback(string message) {
			// A failure leaves _askNextScore unchanged, so the same leaderboard is asked again
			// after 5 s.
			_askLeaderboardsTime = Time.time + _kScoresRetryTime;
		}
		
		/// <summary>
		/// Highest score from each leaderboard callback, appended in callback order.
		/// </summary>
		List<GameCenterScore>	_scores = new List<GameCenterScore>();
		int						_askNextScore = 0;

		/// <summary>
		/// Best pending score per leaderboard ID.
		/// </summary>
		Dictionary<string, long> 	_scoresToPost = new Dictionary<string, long>();
		bool						_sendScoresOnNextLogin = false;

		public void SendScores() {
			if (IsLogged)
			{
				_scoresToPost.Clear();
			}
			else
			{
				// Update calls SendScores again on the first logged-in frame.
				_sendScoresOnNextLogin = true;
			}
		}
		
		public void ReportScore(GameCenterData.LeaderboardType type, long score) {
			string id;
			GetLeaderboardInfo(type, out id);
			
			// Drops unknown types (empty ID) and keeps only higher scores: with 500 queued, 400 is
			// ignored and 600 replaces it.
			if (!string.IsNullOrEmpty(id) && (!_scoresToPost.ContainsKey(id) || (score > _scoresToPost[id]))) {
				_scoresToPost[id] = score;
			}
		}

		float					_askLeaderboardsTime = 0.0f;
		
		void UpdateLeaderboards() {
		    if (Time.time > _askLeaderboardsTime) {
				_askLeaderboardsTime = float.MaxValue;
		    }
		}

		void OnLeaderboardsLoadedCallback(List<GameCenterLeaderboard> leaderboards) {
			// Replaces the list; UpdateScores uses its Count as the number of leaderboards to
			// fetch scores for.
			_leaderboards = leaderboards;
			if (OnLeaderboardsLoaded != null)
				OnLeaderboardsLoaded(_leaderboards);
		}
		
		void OnLeaderboardsFailedCallback(string message) {
			// Retry after 10 s; this also delays UpdateScores, which reads the same timer.
			_askLeaderboardsTime = Time.time + _kLeaderboardsRetryTime;
		}				
		
	/// <summary>
	/// Reverse lookup: the first entry whose ID in the active column equals id wins.
	/// </summary>
	public bool GetLeaderboardInfo(string id, out GameCenterData.LeaderboardType type) {
		if (_gameCenterData != null) {
			foreach (GameCenterData.Leaderboard leaderboard in _gameCenterData.Leaderboards) {
				if (id == (_useReleaseIDs ? leaderboard.GCReleaseID : leaderboard.GCTestID)) {
					type = leaderboard.Type;
					
					return true;
				}
			}
		}
		
		// On no match or no asset, type is set to OverallScore, so callers must check the return
		// value.
		type = GameCenterData.LeaderboardType.OverallScore;
		return false;
	}
	
	/// <summary>
	/// The first entry of the given type supplies the ID; ReportScore treats the empty ID returned
	/// on failure as unknown.
	/// </summary>
	public bool GetLeaderboardInfo(GameCenterData.LeaderboardType type, out string id) {
		if (_gameCenterData != null) {
			foreach (GameCenterData.Leaderboard leaderboard in _gameCenterData.Leaderboards) {
				if (leaderboard.Type == type) {
					id = _useReleaseIDs ? leaderboard.GCReleaseID : leaderboard.GCTestID;
					return true;
				}
			}
		}
		id = string.Empty;
		return false;
	}
	
	void UpdateAchievements() {
		Debug.Log("Zalvono: Game CenterServices UpdateAchievements");
	    // Requests once, then waits: the success event sets isInit, and the failure event reopens
	    // the timer after 10 s.
	    if (Time.time > _askAchievementsTime) {
					AGSAchievementsClient.RequestAchievements();
					_askAchievementsTime = float.MaxValue;
	    }
	}
	
	public void SendAchievements() {
		// Nothing is posted until an achievements request has succeeded.
		if(isInit) {
			foreach (KeyValuePair<string, float> achievement in _achievementsToPost) {
				Debug.Log("Zalvono1: GameCenterService SendAchievements achievement.Key :" + achievement.Key +", achievement.Value: "+ achievement.Value);
				// Posts each queued fraction as a percentage, e.g. 0.25 becomes 25.
				AGSAchievementsClient.UpdateAchievementProgress(achievement.Key, (achievement.Value) * 100);
			}
		}
		
		if (IsLogged && isInit) {	
			// The queue is cleared only once sent; otherwise it stays and is sent again on the
			// next login or send.
			_achievementsToPost.Clear();
		}
		else
		{
			// Update replays this only on a logged-in frame; if isInit is still false then, the
			// flag is set again.
			_sendAchievementsOnNextLogin = true;
		}
	}
	
	public void ReportAchievementCounter(GameCenterData.AchievementType type, int progressCounter) {
		string id;
		int progressCounters;
		GetAchievementInfo(type, out id, out progressCounters);

		if (!string.IsNullOrEmpty(id))
		{
			// Fraction reached, clamped to 0..1: 3 of 10 gives 0.3, 12 of 10 gives 1; a nonzero
			// count below 1%, e.g. 1 of 500 (0.002), is raised to 0.01.
			float progress = Mathf.Clamp((float) progressCounter / progressCounters, 0.0f, 1.0f);
			if ((progressCounter != 0) && (progress < 0.01f))
				progress = 0.01f;

			// Only progress beyond what is queued goes on; a loaded achievement list also blocks
			// values at or below its recorded percent and is updated in place for later
			// comparisons.
			if (!_achievementsToPost.ContainsKey(id) || (progress > _achievementsToPost[id]))
			{
				if (_achievements != null)
				{
					foreach (GameCenterAchievement achievement in _achievements)
					{
						if (achievement.identifier == id)
						{
							// With percentComplete 40 and progress 0.3, 0.4 >= 0.3, so nothing is
							// queued.
							if (achievement.percentComplete / 100.0f >= progress)
							   	return;
							
							achievement.percentComplete = progress * 100;
							break;
						}
					}
				}
				_achievementsToPost[id] = progress;
			}
		}
	}
	
	public bool GetAchievementInfo(string id, out GameCenterData.AchievementType type, out int progressCounters) {
		if (_gameCenterData != null) {
			foreach (GameCenterData.Achievement achievement in _gameCenterData.Achievements) {
				if (id == (_useReleaseIDs ? achievement.GCReleaseID : achievement.GCTestID)) {
					type = achievement.Type;
					progressCounters = achievement.ProgressCounters;
					return true;
				}
			}
		}
		
		// On failure, type is set to ArtfulDodger with zero counters, so callers must check the
		// return value.
		type = GameCenterData.AchievementType.ArtfulDodger;
		progressCounters = 0;
		return false;
	}

	/// <summary>
	/// The first entry of the type wins; ReportAchievementCounter relies on the empty ID returned
	/// on failure to skip unknown types.
	/// </summary>
	public bool GetAchievementInfo(GameCenterData.AchievementType type, out string id, out int progressCounters) {
		if (_gameCenterData != null) {
			foreach (GameCenterData.Achievement achievement in _gameCenterData.Achievements) {
				if (achievement.Type == type) {
					id = _useReleaseIDs ? achievement.GCReleaseID : achievement.GCTestID;
					progressCounters = achievement.ProgressCounters;
					return true;
				}
			}
		}
		id = string.Empty;
		progressCounters = 0;
		return false;
	}
	
    void OnAchievementsLoadedCallback(List<GameCenterAchievement> achievements) {
		// Replaces the cached list that ReportAchievementCounter checks and updates.
		_achievements = achievements;
		if (OnAchievementsLoaded != null)
			OnAchievementsLoaded(_achievements);
    }

	void OnRequestAchievementsSucceededEvent(List<AGSAchievement> achievements) {
		// Only enables SendAchievements; the returned list is not stored.
		isInit = true;
		Debug.Log("Zalvono: GameCenterService OnRequestAchievementsSucceededEvent ");
	}

    void OnAchievementsFailedCallback(string message) {
		_askAchievementsTime = Time.time + _kAchievementsRetryTime;
    }		

	void RequestAchievementsFailedEvent(string message) {
		Debug.Log("Zalvono: GameCenterService RequestAchievementsFailedEvent ");
		// Reopens the request timer after 10 s, matching OnAchievementsFailedCallback.
		_askAchievementsTime = Time.time + _kAchievementsRetryTime;
	}
	
	GameCenterData 				_gameCenterData = null;
	/// <summary>
	/// While null, ReportAchievementCounter queues progress without comparing against recorded
	/// values.
	/// </summary>
	List<GameCenterAchievement>	_achievements = null;
	
	string _playerID = null;
	
	/// <summary>
	/// Starting at 0 makes the first Update run the player check at once.
	/// </summary>
	float _nextPlayerChangedCheck = 0.0f;
}

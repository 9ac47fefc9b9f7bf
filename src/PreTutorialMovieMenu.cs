/*
 * Plays the tutorial movie for the current minigame with paused audio muted, retries once from the
 * app bundle if playback fails, and when the movie ends either returns to level selection or
 * starts the minigame at difficulty 0.
 */
using UnityEngine;
using System.IO;

public class PreTutorialMovieMenu : GenericMovieMenu 
{
	public static bool ReturnToStageSelectAfterMovie = false;

	/// <summary>
	/// Indexed by (int)GameManager.Minigame, so the order must follow that enum, with one entry per
	/// minigame below Count.
	/// </summary>
	private static string[] _tutorialMovies = new string[] 
	{ 
		"Video_Tutorial_CA", "Video_Tutorial_TC", "Video_Tutorial_ATP", "Video_Tutorial_HAS", "Video_Tutorial_DSTT","Video_Tutorial_SS"
    };

    /// <summary>
    /// Number of bundle retries since the menu was enabled; OnEnable resets it.
    /// </summary>
    int _tryCount = 0;

    protected override void Awake()
	{
        Debug.Log("PreTutorialMovieMenu.Awake()");
        base.Awake();

		// The pause volume factor stays zero while the menu exists and is set back to 1 in
		// OnDestroy.
		ManagerSingleton<AudioManager>.Instance.VolumeFactorForPause = 0;
	}

	public static bool TutorialMovieExists(GameManager.Minigame minigame)
	{
		// A movie counts as present if the local asset manager has a path for its name or the .mp4
		// exists in the bundle directory.
		return (!string.IsNullOrEmpty(ManagerSingleton<LocalAssetPathManager>.Instance.GetLocalAssetPathInfo(GetTutorialMovieName(minigame)).FilePath) || File.Exists(GetTutorialMovieFullpath(minigame)));
	}

    public static string GetTutorialMovieName(GameManager.Minigame minigame)
	{
		DebugTools.Assert(minigame < GameManager.Minigame.Count, 
		                  string.Format("PreTutorialMovieMenu - GetTutorialMovie() Invalid GameManager.CurrentMinigame {0}\n", minigame));
		return _tutorialMovies[(int)minigame];
	}

	public static string GetTutorialMovieFullpath(GameManager.Minigame minigame)
	{
        DirectoryInfo bundleDir = BundleInfoPlugin.GetBundleDirectory();
        if(bundleDir != null)        {
            // Joins the bundle folder, a forward slash, the movie name and ".mp4"; with no bundle
            // directory the path is empty.
            return bundleDir.FullName + Path.AltDirectorySeparatorChar + GetTutorialMovieName(minigame) + ".mp4";
        }

		return string.Empty;
	}

	protected override string GetMovieName()
	{
		return GetTutorialMovieName(GameManager.CurrentMinigame);
	}

	protected override void OnDestroy()
	{
		Debug.Log("PreTutorialMovieMenu.OnDestroy()");
		base.OnDestroy();

		ManagerSingleton<AudioManager>.Instance.VolumeFactorForPause = 1.0f;
	}

	protected override void OnEnable()
    {
		_tryCount = 0;
		base.OnEnable();
    }
    

	protected override void OnMovieFinished()
	{
        Debug.Log("PreTutorialMovieMenu.OnMovieFinished()");
        base.OnMovieFinished();

		// Playing from stage select goes back there; otherwise the movie leads into play and the
		// game starts at difficulty 0.
		if (ReturnToStageSelectAfterMovie)
		{
			Debug.Log("PreTutorialMovieMenu.OnMovieFinished() - _returnToStageSelectAfterMovie==true");
			LevelSelect.AutoOpenInfoScreen = true;
			ManagerSingleton<GameManager>.Instance.ReturnToLevelSelection(false);
		}
		else
		{
			Debug.Log("PreTutorialMovieMenu.OnMovieFinished() - _returnToStageSelectAfterMovie==false");
			GameManager.SelectedDifficulty = 0;
			GameManager.StartGame();
		}
	}

    protected void StartVideoFromBundle()
    {
        Debug.Log("PreTutorialMovieMenu.StartVideoFromBundle()*");
        // Retries with the bundle path prefixed by "jar:" and counts the attempt, so a second
        // error is not retried.
        string fullVideoFromBundlePath = "jar:" + GetTutorialMovieFullpath(GameManager.CurrentMinigame);

        Debug.Log("PreTutorialMovieMenu - amps Video not found, try local path:" + fullVideoFromBundlePath);
        _tryCount++;

        SellariaMoviePlayer.Instance.PlayMovie(fullVideoFromBundlePath, ManagerSingleton<SettingsManager>.Instance.GameSettings.SFXVolume);
    }

    protected override void OnMovieError()
    {
        
        Debug.Log("PreTutorialMovieMenu.OnMovieError()");
        // The first error triggers one retry from the bundle; any error after that goes to the
        // base handling.
        if (_tryCount >= 1)
        {
            Debug.LogError("PreTutorialMovieMenu - OnMovieError - 2 errors ???? Invalid file - error in amps system");
            base.OnMovieError();
        }
        else
        {
            StartVideoFromBundle();
        }
    }
}

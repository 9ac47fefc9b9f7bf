/*
 * Loads a movie file through LocalAssetPathManager when the component is enabled and plays it on
 * SellariaMoviePlayer, or skips it. OnEnable asks the subclass for the movie name and requests its
 * local path. The PlayMovie callback plays the file at the SFX volume. An empty path, an
 * unsupported language or a missing game manager instead goes through SkipDelayed to
 * OnMovieFinished. _lastFileName holds the one pending request, which is cancelled on a new
 * request, on finish and on destroy.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class GenericMovieMenu : MonoBehaviour
{
    private string _lastFileName = null;

    protected virtual void Awake ()
    {
		SellariaMoviePlayer.Instance.OnMovieDidFinished += OnMovieFinished;
    }

    protected virtual void OnDestroy()
    {
        if (_lastFileName != null)
        {
            ManagerSingleton<LocalAssetPathManager>.Instance.CancelRequest(_lastFileName, PlayMovie);
            _lastFileName = null;
        }

		// The player may already be gone during teardown, so it is checked before unsubscribing.
		if(SellariaMoviePlayer.IsValid())
		{
			SellariaMoviePlayer.Instance.OnMovieDidFinished -= OnMovieFinished;
		}

    }
	
    protected virtual void OnEnable()
    {
        Debug.Log("GenericMovieMenu - Start");
        if (!ManagerSingleton<AmpsGameManager>.IsValid())
        {
            StartCoroutine(SkipDelayed());
            return;
        }

        string fileName = GetMovieName();
        StartRequestForLoad(fileName);
    }

    protected abstract string GetMovieName();

    protected virtual void OnMovieFinished ()
    {
        if (_lastFileName != null)
        {
            ManagerSingleton<LocalAssetPathManager>.Instance.CancelRequest(_lastFileName, PlayMovie);
            _lastFileName = null;
        }
    }

    protected void StartRequestForLoad(string fileName)
    {
        // Only one request stays pending: the earlier one is cancelled before its name is
        // overwritten, since it could not be cancelled afterwards.
        if (_lastFileName != null)
        {
            ManagerSingleton<LocalAssetPathManager>.Instance.CancelRequest(_lastFileName, PlayMovie);
        }
        _lastFileName = fileName;
        Debug.Log(string.Format("Start RequestForLoad {0}", fileName));
        ManagerSingleton<LocalAssetPathManager>.Instance.RequestForLoad(fileName, PlayMovie);
    }

    private void PlayMovie(string fileName, string filePath)
    {
        // The request is cancelled as soon as its path arrives, so this callback is removed before
        // either playback or a skip.
        ManagerSingleton<LocalAssetPathManager>.Instance.CancelRequest(_lastFileName, PlayMovie);
        Debug.LogError(string.Format("GenericMovieMenu - PlayMovie {0} - {1}", fileName, filePath));
        if (String.IsNullOrEmpty(filePath))
        {
            OnMovieError();
            return;
        }
        if(!SellariaLocalization.Instance.IsCurrentLanguageMediaSupported())
        {
            Debug.Log("GenericMovieMenu - Language (" + SellariaLocalization.Instance.CurrentLanguage + ") is not media supported");
            StartCoroutine(SkipDelayed());
            return;
        }

		SellariaMoviePlayer.Instance.PlayMovie(filePath, ManagerSingleton<SettingsManager>.Instance.GameSettings.SFXVolume);
    }

    protected virtual void OnMovieError()
    {
        StartCoroutine(SkipDelayed());
    }

    protected IEnumerator SkipDelayed()
    {
        // This is an if, not a loop, so while a level is loading the skip is put off by one frame
        // only.
        if (Application.isLoadingLevel || GameFlowManager.IsLoading())
        {
            yield return null;
        }
        Skip();
    }

    public void Skip()
    {
        OnMovieFinished();
    }
}

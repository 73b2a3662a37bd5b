using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loading screen. In the loading scene it carries its canvas over and loads the level to load;
/// it then shows the load progress of the farm until the game disposes it.
/// </summary>
public class Loader : MonoBehaviour
{
	public static string levelToLoad = "NewScene";

	private static bool? _demoMode;

	/// <summary>
	/// Kept in PlayerPrefs "demo" by the DEMO and MAIN console commands.
	/// </summary>
	public static bool demoMode
	{
		get
		{
			if (_demoMode == null)
			{
				_demoMode = PlayerPrefs.GetInt("demo", 0) == 1;
			}
			return _demoMode.Value;
		}
		set { _demoMode = value; }
	}

	private ProgressBar _progressBar;
	private bool _hold;

	void Awake()
	{
		_progressBar = GetComponentInChildren<ProgressBar>(true);
		if (_progressBar != null)
		{
			_progressBar.maxValue = 100;
		}
	}

	void Start()
	{
		// Without a game running this is the loading scene, which hands over to the level. Each load
		// starts from no phase, as a new process does, also after a load that never reached NONE.
		if (GameController.instance == null && !string.IsNullOrEmpty(levelToLoad))
		{
			LazyMonoBehaviour.initPhase = GameEvent.Type.NONE;
			DontDestroyOnLoad(transform.root.gameObject);
			SceneManager.LoadScene(levelToLoad);
		}
	}

	void Update()
	{
		if (_hold || _progressBar == null || LazyMonoBehaviour.isGameLoaded)
		{
			return;
		}
		try
		{
			_progressBar.SetProgress(LazyMonoBehaviour.displayProgress);
		}
		catch (DivideByZeroException)
		{
			// No object of the current phase has been counted yet.
		}
	}

	/// <summary>
	/// Shows the loader without progress while the next farm is being fetched.
	/// </summary>
	public void Hold()
	{
		_hold = true;
		if (_progressBar != null)
		{
			_progressBar.SetProgress(0);
		}
	}

	/// <summary>
	/// Only the state of another farm is loaded, so the progress starts from the state load.
	/// </summary>
	public void BeginWithStateLoadOnly()
	{
		_hold = false;
		if (_progressBar != null)
		{
			_progressBar.SetProgress(0);
		}
	}

	public void Dispose()
	{
		_hold = false;
		ObjectPool.Dispose(transform.root.gameObject);
	}
}

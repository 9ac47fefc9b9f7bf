using UnityEngine;

/// <summary>
/// Loads a pattern's Resources files one per step, so that the caller can spread the loading over
/// frames: Load the paths, then MoveNext until it is false.
/// </summary>
public class TCPatternLoader
{
	private string[] _paths = new string[0];
	private int _index = -1;
	private Object _current;

	/// <summary>
	/// The file loaded by the last step (null when it is missing).
	/// </summary>
	public object Current
	{
		get { return _current; }
	}

	public void Load(string[] paths)
	{
		_paths = paths ?? new string[0];
		_index = -1;
		_current = null;
	}

	public bool MoveNext()
	{
		_index++;
		if (_index >= _paths.Length)
		{
			_current = null;
			return false;
		}

		_current = string.IsNullOrEmpty(_paths[_index]) ? null : Resources.Load(_paths[_index]);
		return true;
	}
}

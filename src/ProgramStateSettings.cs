using UnityEngine;
using System;

/// <summary>
/// What the screen shows and allows in one ProgramState.
/// </summary>
[Serializable]
public class ProgramStateSettings
{
	public GameObject[] _activeObjects;
	public bool _canDrag;
	public float _timeScale = 1;
}

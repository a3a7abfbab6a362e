using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Carries the program's blocks across the level reload and hands them to the new CodeEditor.
/// </summary>
public class ProgramLifeboat : MonoBehaviour
{
	List<CodeCommand> _commands;

	public void PreserveProgram(List<CodeCommand> commands)
	{
		_commands = commands;
		DontDestroyOnLoad(gameObject);
		foreach (CodeCommand command in _commands)
		{
			command.transform.SetParent(transform);
		}
	}

	void OnLevelWasLoaded(int level)
	{
		CodeEditor.Instance.Commands = _commands;
		Destroy(gameObject);
	}
}

/*
 * Runs the player's program one block at a time. StartProgram takes the editor's command list,
 * zeroes each block's progress and switches to Running. Each block is checked with CanBeStarted,
 * runs from its own Update and calls OnCommandFinished, which advances the index and starts the
 * next block. An invalid block opens an alert and moves to the Error state. Running past the last
 * block checks whether the boat arrived. The CurrentState setter swaps the active objects, the
 * drag permission and the time scale for each ProgramState. A reset parks the program in a
 * ProgramLifeboat and reloads the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using SwissArmyKnife;

//Types of commands
//Enter the boat
//Leave the boat
//Open gate upstream
//Close gate upstream
//Open gate downstream
//Close gate downstream
//Open valve upstream
//Close valve upstream
//Open valve downstream
//Close valve downstream

public class CodeInterpreter : Singleton<CodeInterpreter>
{
	public DoorAnimator _gateUpstream;
	public DoorAnimator _gateDownstream;
	public BoatControl _boatControl;
	public WaterMesh _waterMeshInCenterOfLock;
	
	public bool _boatGoesDownwards;

	List<CodeCommand> _commands;
	int _currentCommandIndex;
	Vector3 _initialShipPosition;
	Quaternion _initialShipRotation;

	/// <summary>
	/// Indexed by the integer value of ProgramState, so its order must match the enum.
	/// </summary>
	public ProgramStateSettings[] _settingsPerState;

	void Start()
	{
		CurrentState = ProgramState.Editing;
		_initialShipPosition = _boatControl.transform.position;
		_initialShipRotation = _boatControl.transform.rotation;
	}

	ProgramState _currentState;
	ProgramState CurrentState
	{
		get { return _currentState; }
		set
		{
			_currentState = value;

			// Other states' objects are turned off before the current state's objects are turned
			// on, so an object listed in both stays active.
			for (int iSetting = 0; iSetting < _settingsPerState.Length; iSetting++)
			{
				//Deactivate everything
				if (iSetting != (int) _currentState)
				{
					ProgramStateSettings inactiveSettings = _settingsPerState[iSetting];
					
					foreach (GameObject inactiveObject in inactiveSettings._activeObjects)
					{
						inactiveObject.SetActive(false);
					}
				}
			}

			//Now do correct state
			ProgramStateSettings activeSettings = _settingsPerState[(int) _currentState];
			
			foreach (GameObject activeObject in activeSettings._activeObjects)
			{
				activeObject.SetActive(true);
			}

			CodeCommand[] commands = FindObjectsOfType<CodeCommand>();
			foreach (CodeCommand command in commands)
			{
				// Each block found takes the current state's _canDrag as its raycast flag.
				command.GetComponent<CanvasGroup>().blocksRaycasts = _settingsPerState[(int) _currentState]._canDrag;
			}

			// Also sets the pace of Timer commands, which add Time.deltaTime.
			Time.timeScale = _settingsPerState[(int) _currentState]._timeScale;

		}
	}

	public void StartProgram()
	{
		_commands = CodeEditor.Instance.Commands;

		//Reset times
		foreach (CodeCommand command in _commands)
		{
			command.Completion = 0f;
		}

		_currentCommandIndex = 0;

		CurrentState = ProgramState.Running;

		StartCurrentCommand();
	}

	void StartCurrentCommand()
	{
		//Did the code come to the end? Then check for unlock
		if (_currentCommandIndex >= _commands.Count)
		{
			// An empty program ends here at once.
			EndProgram();
			return;
		}
		
		//The current command
		CodeCommand command = _commands[_currentCommandIndex];

		//Check for errors
		string errorMessage;

		if (!command.CanBeStarted(out errorMessage))
		{
			AlertWindow.Instance.Open("Il y a un problème.\n" + errorMessage, "Modifier le programme", null);
			InterruptProgramForError();
			return;
		}

		//Start it!
		command.StartCommand();
	}

	public void OnCommandFinished()
	{
		//Launch the next command
		_currentCommandIndex++;
		// This is called from inside a block's Update, so the next block starts in the same frame.
		StartCurrentCommand();
	}

	public void InterruptProgram()
	{
		//Interrupt the current command
		if (_currentCommandIndex < _commands.Count)
		{
			_commands[_currentCommandIndex].IsRunning = false;
			_commands[_currentCommandIndex].Completion = 0f;
		}

		CurrentState = ProgramState.Finished;
	}

	public void InterruptProgramForError()
	{
		//Interrupt the current command
		if (_currentCommandIndex < _commands.Count)
		{
			_commands[_currentCommandIndex].IsRunning = false;
			_commands[_currentCommandIndex].Completion = 0f;
		}

		CurrentState = ProgramState.Error;
	}

	//End of the program, check if ship arrives
	public void EndProgram()
	{
		if (HasShipArrived())
			AlertWindow.Instance.OpenWinPopup();
		else
			CurrentState = ProgramState.Finished;
	}

	public void ResetProgram()
	{
		SaveProgramAndRestart();
		
		foreach (CodeCommand command in _commands)
		{
			command.Completion = 0f;
		}
	}

	void SaveProgramAndRestart()
	{
		// A new object holds the command list so the program can be restored after the scene
		// reloads.
		GameObject lifeboat = new GameObject("Lifeboat");
		ProgramLifeboat lifeboatComponent = lifeboat.AddComponent<ProgramLifeboat>();
		
		lifeboatComponent.PreserveProgram(_commands);
		
		Application.LoadLevel(Application.loadedLevel);
	}


	public bool IsWaterUp()
	{
		// With the listed values, the level counts as up from 0.9 - 0.05 = 0.85.
		return _waterMeshInCenterOfLock.AverageWaterLevel >= CodeCommand.WATER_UP_LEVEL - CodeCommand.WATER_GATE_TOLERANCE;
	}

	public bool IsWaterDown()
	{
		return _waterMeshInCenterOfLock.AverageWaterLevel <= CodeCommand.WATER_DOWN_LEVEL + CodeCommand.WATER_GATE_TOLERANCE;
	}

	public bool HasShipArrived()
	{
		if (CodeInterpreter.Instance._boatGoesDownwards)
		{
			// On the way down the boat has arrived at x ≤ 0.9 × -17 + 0.1 × -2 = -15.5. On the way
			// up the mark is x ≥ 11.5.
			return _boatControl.transform.position.x <= 0.9f * CodeCommand.SHIP_DOWNSTREAM_POSITION + 0.1f * CodeCommand.SHIP_CENTER_POSITION;
		}
		else
		{
			return CodeInterpreter.Instance._boatControl.transform.position.x >= 0.9f * CodeCommand.SHIP_UPSTREAM_POSITION + 0.1f * CodeCommand.SHIP_CENTER_POSITION;
		}
	}
}

/*
 * A draggable program block for one lock step (a door, a valve, the boat, a water wait or a
 * timer), which the interpreter then runs. DragBegin, DragOn and DragEnd hand the block to the
 * editor singleton to pick it up, track it and drop it. A block taken from the bag is cloned
 * first, so the bag keeps a copy. During a run the interpreter calls CanBeStarted and then
 * StartCommand. After that, Update calls Execute every frame while IsRunning is set. Execute turns
 * the live gate, boat or water position into a 0..1 Completion, and reaching 1 stops the block and
 * hands control back to the interpreter.
 */
using UnityEngine;
using UnityEngine.UI;
using SwissArmyKnife;

public class CodeCommand : MonoBehaviour {

	public ActualCommand _actualCommand;
	Transform _parentCanvasTransform;

	public Image _progressBar;

	/// <summary>
	/// DragBegin clones only InBag blocks and then sets Dragged. DragEnd sets InProgram. The editor
	/// reads this state to decide whether a picked-up block must leave its program list.
	/// </summary>
	CommandState _commandState;

	float _completion;



	/// <summary>
	/// Water heights in the lock centre that serve as the endpoints of the wait commands.
	/// WATER_TOLERANCE pulls the target in, so WaitWaterUp finishes at 0.89 instead of needing
	/// exactly 0.9.
	/// </summary>
	public static float WATER_UP_LEVEL = 0.9f;
	public static float WATER_DOWN_LEVEL = -0.3f;
	public static float WATER_TOLERANCE = 0.01f;

	/// <summary>
	/// A wider band used by IsWaterUp and IsWaterDown to allow a door to open: the level counts as
	/// up from 0.85 and as down at or below -0.25.
	/// </summary>
	public static float WATER_GATE_TOLERANCE = 0.05f;

	/// <summary>
	/// Boat x stations. The midpoints (13 + -2) / 2 = 5.5 and (-17 + -2) / 2 = -9.5 decide whether
	/// the boat counts as inside the lock.
	/// </summary>
	public static float SHIP_UPSTREAM_POSITION = 13.0f;
	public static float SHIP_CENTER_POSITION = -2.0f;
	public static float SHIP_DOWNSTREAM_POSITION = -17.0f;
	public static float SHIP_BRAKE_DISTANCE = 0.5f;
	public static float SHIP_PIVOT_TO_CENTER = 2.0f;

	public bool IsRunning { get; set; }

	public string Text
	{
		get { return transform.FindChild("Text").GetComponent<Text>().text; }
	}

	public Color Color
	{
		get { return _progressBar.GetComponent<Image>().color; }
	}

	public CommandState MyCommandState
	{
		get { return _commandState; }
	}

	public float Completion
	{
		get { return _completion; }
		set
		{
			// Clamping turns any overshoot into exactly 1, for example a boat that passes its
			// target. The exact-equality finish test in Execute depends on this.
			_completion = Mathf.Clamp01(value);
			_progressBar.fillAmount = _completion;
		}
	}

	public void Start()
	{
		// Goes through the setter so the progress bar is emptied as well.
		Completion = 0;
		IsRunning = false;
	}


	/// <summary>
	/// Walks up the parents until one has a Canvas and caches it. Dragged blocks are reparented
	/// there so they leave the panel's hierarchy while they move.
	/// </summary>
	Transform ParentCanvasTransform
	{
		get
		{
			if (_parentCanvasTransform == null)
			{
				_parentCanvasTransform = transform;
				while (_parentCanvasTransform.GetComponent<Canvas>() == null)
				{
					_parentCanvasTransform = _parentCanvasTransform.parent;
				}
			}
			return _parentCanvasTransform;
		}
	}

	// Update is called once per frame
	public void Update()
	{
		if (IsRunning)
		{
			Execute();
		}
	}

	#region Drag

	public void DragBegin()
	{
		//When this is a new CodeCommand
		if (_commandState == CommandState.InBag)
		{
			// The copy goes under the same parent with reset layout values. This instance carries
			// on as the dragged block.
			var go = Instantiate(this.gameObject);
			go.transform.SetParent(transform.parent);
			go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			go.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
			go.GetComponent<RectTransform>().localScale = Vector2.one;
		}

		transform.SetParent(ParentCanvasTransform);
		// Turning raycasts off lets pointer events reach whatever lies under the dragged block.
		GetComponent<CanvasGroup>().blocksRaycasts = false;

		transform.position = Input.mousePosition;
		GetComponent<Shadow>().enabled = true;
		GetComponent<RectTransform>().localScale = Vector2.one * 1.1f;
		// The integer overload of Random.Range excludes its maximum, so the tilt is between -10
		// and 9 degrees.
		GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, Random.Range(-10, 10));

		// Must run before the state becomes Dragged, because OnPickedUp removes the block from the
		// program only while it is still InProgram.
		CodeEditor.Instance.OnPickedUp(this);

		_commandState = CommandState.Dragged;
	}

	public void DragOn()
	{
		transform.position = Input.mousePosition;
		CodeEditor.Instance.OnDraggedAround(this);
	}

	public void DragEnd()
	{
		// If the drop lands outside the panel, the block is destroyed whether it came from the bag
		// or from the program. OnPickedUp has already removed it from the list.
		bool isInsideCodePanel = CodeEditor.Instance.OnDropped(this);

		if (isInsideCodePanel)
		{
			GetComponent<Shadow>().enabled = false;
			GetComponent<RectTransform>().localScale = Vector2.one;
			GetComponent<RectTransform>().localEulerAngles = Vector3.zero;
			GetComponent<CanvasGroup>().blocksRaycasts = true;

			_commandState = CommandState.InProgram;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	#endregion

	#region Execution

	/// <summary>
	/// On failure this returns false with a message for the player; on success the message is
	/// empty. A command with no case here, such as Timer, always passes.
	/// </summary>
	public bool CanBeStarted(out string errorMessage)
	{
		errorMessage = string.Empty;

		switch (_actualCommand)
		{
		case ActualCommand.OpenPortalUpstream:
			{
				if (CodeInterpreter.Instance._gateUpstream.DoorOpen)
				{
					errorMessage = "Porte amont déjà ouverte.";
					return false;
				}

				if (!CodeInterpreter.Instance.IsWaterUp())
				{
					errorMessage = "La porte ne s'ouvre pas quand le niveau d'eau est différent des deux côtés.";
					return false;
				}
				break;
			}

		case ActualCommand.ClosePortalUpstream:
			{
				if (!CodeInterpreter.Instance._gateUpstream.DoorOpen)
				{
					errorMessage = "Porte amont déjà fermée.";
					return false;
				}
				break;
			}

		case ActualCommand.OpenPortalDownstream:
			{
				if (CodeInterpreter.Instance._gateDownstream.DoorOpen)
				{
					errorMessage = "Porte aval déjà ouverte.";
					return false;
				}

				if (!CodeInterpreter.Instance.IsWaterDown())
				{
					errorMessage = "La porte ne s'ouvre pas quand le niveau d'eau est différent des deux côtés.";
					return false;
				}
				break;
			}

		case ActualCommand.ClosePortalDownstream:
			{
				if (!CodeInterpreter.Instance._gateDownstream.DoorOpen)
				{
					errorMessage = "Porte aval déjà fermée.";
					return false;
				}
				break;
			}

		case ActualCommand.OpenValveUpstream:
			{
				if (CodeInterpreter.Instance._gateUpstream.ValveOpen)
				{
					errorMessage = "Vanne amont déjà ouverte.";
					return false;
				}
				break;
			}

		case ActualCommand.CloseValveUpstream:
			{
				if (!CodeInterpreter.Instance._gateUpstream.ValveOpen)
				{
					errorMessage = "Vanne amont déjà fermée.";
					return false;
				}
				break;
			}

		case ActualCommand.OpenValveDownstream:
			{
				if (CodeInterpreter.Instance._gateDownstream.ValveOpen)
				{
					errorMessage = "Vanne aval déjà ouverte.";
					return false;
				}
				break;
			}

		case ActualCommand.CloseValveDownstream:
			{
				if (!CodeInterpreter.Instance._gateDownstream.ValveOpen)
				{
					errorMessage = "Vanne aval déjà fermée.";
					return false;
				}
				break;
			}

		case ActualCommand.ShipEnter:
			{
				if (CodeInterpreter.Instance._boatGoesDownwards)
				{
					// A boat going down starts at x 13 and counts as already entered once x falls
					// below 5.5.
					if (CodeInterpreter.Instance._boatControl.transform.position.x < 0.5f * SHIP_UPSTREAM_POSITION + 0.5f * SHIP_CENTER_POSITION)
					{
						errorMessage = "Le bateau est déjà entré dans le sas.";
						return false;
					}
					if (!CodeInterpreter.Instance._gateUpstream.DoorOpen)
					{
						errorMessage = "Le bateau ne peut pas passer la porte fermée.";
						return false;
					}
				}
				else
				{
					// A boat going up starts at -17 and counts as entered once x rises above -9.5.
					if (CodeInterpreter.Instance._boatControl.transform.position.x > 0.5f * SHIP_DOWNSTREAM_POSITION + 0.5f * SHIP_CENTER_POSITION)
					{
						errorMessage = "Le bateau est déjà entré dans le sas.";
						return false;
					}
					if (!CodeInterpreter.Instance._gateDownstream.DoorOpen)
					{
						errorMessage = "Le bateau ne peut pas passer la porte fermée.";
						return false;
					}
				}
				break;
			}

		case ActualCommand.ShipLeave:
			{
				if (CodeInterpreter.Instance._boatGoesDownwards)
				{
					if (CodeInterpreter.Instance._boatControl.transform.position.x > 0.5f * SHIP_UPSTREAM_POSITION + 0.5f * SHIP_CENTER_POSITION)
					{
						errorMessage = "Le bateau n'est pas dans le sas.";
						return false;
					}
					if (!CodeInterpreter.Instance._gateDownstream.DoorOpen)
					{
						errorMessage = "Le bateau ne peut pas passer la porte fermée.";
						return false;
					}
				}
				else
				{
					if (CodeInterpreter.Instance._boatControl.transform.position.x < 0.5f * SHIP_DOWNSTREAM_POSITION + 0.5f * SHIP_CENTER_POSITION)
					{
						errorMessage = "Le bateau n'est pas dans le sas.";
						return false;
					}
					if (!CodeInterpreter.Instance._gateUpstream.DoorOpen)
					{
						errorMessage = "Le bateau ne peut pas passer la porte fermée.";
						return false;
					}
				}				
				break;
			}

		case ActualCommand.WaitWaterUp:
			{
				// A net score: the upstream door adds 2 and its valve 1, the downstream door
				// subtracts 2 and its valve 1. Only a positive sum counts as water rising, so both
				// valves open gives 0 and is rejected.
				int nGatesOpened = 0;
				if (CodeInterpreter.Instance._gateUpstream.DoorOpen) { nGatesOpened += 2; }
				if (CodeInterpreter.Instance._gateUpstream.ValveOpen) { nGatesOpened += 1; }
				if (CodeInterpreter.Instance._gateDownstream.DoorOpen) { nGatesOpened -= 2; }
				if (CodeInterpreter.Instance._gateDownstream.ValveOpen) { nGatesOpened -= 1; }

				if (nGatesOpened <= 0)
				{
					errorMessage = "Le niveau d'eau ne monte pas.";
					return false;
				}
				break;
			}

		case ActualCommand.WaitWaterDown:
			{
				int nGatesOpened = 0;
				if (CodeInterpreter.Instance._gateUpstream.DoorOpen) { nGatesOpened += 2; }
				if (CodeInterpreter.Instance._gateUpstream.ValveOpen) { nGatesOpened += 1; }
				if (CodeInterpreter.Instance._gateDownstream.DoorOpen) { nGatesOpened -= 2; }
				if (CodeInterpreter.Instance._gateDownstream.ValveOpen) { nGatesOpened -= 1; }

				// Here the score must be negative; with only the downstream valve open it is -1,
				// which is accepted.
				if (nGatesOpened >= 0)
				{
					errorMessage = "Le niveau d'eau ne descend pas.";
					return false;
				}
				break;
			}

		}

		return true;
	}

	public void StartCommand()
	{
		// This writes the field rather than Completion, so the bar's fill is only refreshed by the
		// first Execute.
		_completion = 0;
		IsRunning = true;

		switch (_actualCommand)
		{
		case ActualCommand.OpenPortalUpstream:
		{
			// Gate and valve commands only set the target state here; Execute then measures the
			// aperture as the animator moves it.
			CodeInterpreter.Instance._gateUpstream.SetDoorState(true);
			break;
		}
		
		case ActualCommand.ClosePortalUpstream:
		{
			CodeInterpreter.Instance._gateUpstream.SetDoorState(false);
			break;
		}
		
		case ActualCommand.OpenPortalDownstream:
		{
			CodeInterpreter.Instance._gateDownstream.SetDoorState(true);
			break;
		}

		case ActualCommand.ClosePortalDownstream:
		{
			CodeInterpreter.Instance._gateDownstream.SetDoorState(false);
			break;
		}

		case ActualCommand.OpenValveUpstream:
		{
			CodeInterpreter.Instance._gateUpstream.SetVanneState(true);
			break;
		}

		case ActualCommand.CloseValveUpstream:
		{
			CodeInterpreter.Instance._gateUpstream.SetVanneState(false);
			break;
		}

		case ActualCommand.OpenValveDownstream:
		{
			CodeInterpreter.Instance._gateDownstream.SetVanneState(true);
			break;
		}

		case ActualCommand.CloseValveDownstream:
		{
			CodeInterpreter.Instance._gateDownstream.SetVanneState(false);
			break;
		}

		case ActualCommand.ShipEnter:
		{
			// Execute's ship helper switches the engine off again when the target is reached.
			CodeInterpreter.Instance._boatControl.FullSpeedAhead = true;
			break;
		}

		case ActualCommand.ShipLeave:
		{
			CodeInterpreter.Instance._boatControl.FullSpeedAhead = true;
			break;
		}

		// The water commands change nothing; the level moves on its own from the current gate and
		// valve states.
		case ActualCommand.WaitWaterUp:
		{
			break;
		}

		case ActualCommand.WaitWaterDown:
		{
			break;
		}

		case ActualCommand.Timer:
		{
			// The Timer resets through the setter, so its bar empties at once.
			Completion = 0;
			break;
		}

		}
	}

	void Execute()
	{
		switch (_actualCommand)
		{
		case ActualCommand.OpenPortalUpstream:
		{
			ExecutePortalCommand(CodeInterpreter.Instance._gateUpstream, 0f, 1f);
			break;
		}
		
		case ActualCommand.ClosePortalUpstream:
		{
			ExecutePortalCommand(CodeInterpreter.Instance._gateUpstream, 1f, 0f);
			break;
		}
		
		case ActualCommand.OpenPortalDownstream:
		{
			ExecutePortalCommand(CodeInterpreter.Instance._gateDownstream, 0f, 1f);
			break;
		}

		case ActualCommand.ClosePortalDownstream:
		{
			ExecutePortalCommand(CodeInterpreter.Instance._gateDownstream, 1f, 0f);
			break;
		}

		case ActualCommand.OpenValveUpstream:
		{
			ExecuteValveCommand(CodeInterpreter.Instance._gateUpstream, 0f, 1f);
			break;
		}

		case ActualCommand.CloseValveUpstream:
		{
			ExecuteValveCommand(CodeInterpreter.Instance._gateUpstream, 1f, 0f);
			break;
		}

		case ActualCommand.OpenValveDownstream:
		{
			ExecuteValveCommand(CodeInterpreter.Instance._gateDownstream, 0f, 1f);
			break;
		}

		case ActualCommand.CloseValveDownstream:
		{
			ExecuteValveCommand(CodeInterpreter.Instance._gateDownstream, 1f, 0f);
			break;
		}

		case ActualCommand.ShipEnter:
		{
			if (CodeInterpreter.Instance._boatGoesDownwards)
			{
				// Entering a lock on the way down runs from 13 to -1.5, which stops the boat half
				// a unit short of the centre. On the way up it runs from -17 to -2.5.
				ExecuteShipCommand(CodeInterpreter.Instance._boatControl, SHIP_UPSTREAM_POSITION, SHIP_CENTER_POSITION + SHIP_BRAKE_DISTANCE);
			}
			else
			{
				ExecuteShipCommand(CodeInterpreter.Instance._boatControl, SHIP_DOWNSTREAM_POSITION, SHIP_CENTER_POSITION - SHIP_BRAKE_DISTANCE);
			}
			break;
		}

		case ActualCommand.ShipLeave:
		{
			if (CodeInterpreter.Instance._boatGoesDownwards)
			{
				// Leaving runs from the centre to the far station. With a pivot at x -9.5, the
				// result is (-9.5 - -2) / (-17 - -2) = 0.5.
				ExecuteShipCommand(CodeInterpreter.Instance._boatControl, SHIP_CENTER_POSITION, SHIP_DOWNSTREAM_POSITION);
			}
			else
			{
				ExecuteShipCommand(CodeInterpreter.Instance._boatControl, SHIP_CENTER_POSITION, SHIP_UPSTREAM_POSITION);
			}
			break;
		}

		case ActualCommand.WaitWaterUp:
		{
			// With the level at 0.295, progress is (0.295 + 0.3) / (0.89 + 0.3) = 0.5.
			ExecuteWaterCommand(CodeInterpreter.Instance._waterMeshInCenterOfLock, WATER_DOWN_LEVEL, WATER_UP_LEVEL - WATER_TOLERANCE);
			break;
		}

		case ActualCommand.WaitWaterDown:
		{
			ExecuteWaterCommand(CodeInterpreter.Instance._waterMeshInCenterOfLock, WATER_UP_LEVEL, WATER_DOWN_LEVEL + WATER_TOLERANCE);
			break;
		}

		case ActualCommand.Timer:
		{
			// Time.deltaTime is scaled, so the Timer finishes after one second of scaled game
			// time.
			Completion += Time.deltaTime;
			break;
		}

		}

		// A value that stalls below the target, such as 0.999, keeps the command running.
		// OnCommandFinished starts the next command within this same frame.
		if (Completion == 1f)
		{
			IsRunning = false;
			CodeInterpreter.Instance.OnCommandFinished();
		}
	}

	void ExecutePortalCommand(DoorAnimator gate, float startAperture, float endAperture)
	{
		// When closing (start 1, end 0), an aperture of 0.25 gives (0.25 - 1) / (0 - 1) = 0.75.
		Completion = (gate.DoorAperture - startAperture) / (endAperture - startAperture);
	}

	void ExecuteValveCommand(DoorAnimator gate, float startAperture, float endAperture)
	{
		Completion = (gate.ValveAperture - startAperture) / (endAperture - startAperture);
	}

	void ExecuteShipCommand(BoatControl boatControl, float startX, float endX)
	{
		// Measures a point 2 units along the boat's forward axis, whereas CanBeStarted tests the
		// unshifted transform x.
		Vector3 pivotPosition = boatControl.transform.position + boatControl.transform.forward * SHIP_PIVOT_TO_CENTER;
		Completion = (pivotPosition.x - startX) / (endX - startX);
		if (Completion == 1f)
		{
			CodeInterpreter.Instance._boatControl.FullSpeedAhead = false;
		}
	}

	void ExecuteWaterCommand(WaterMesh water, float startLevel, float endlevel)
	{
		Completion = (water.AverageWaterLevel - startLevel) / (endlevel - startLevel);
	}
	#endregion
}

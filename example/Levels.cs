// The levels, built in code as the engine's scenes would hold them. Positions follow CodeCommand's
// constants: upstream is at larger x, and the boat's forward (+x) points upstream.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using UnityEngine.Events;

public static partial class Program
{
	/// <summary>
	/// The reach surface is 1000 times the chamber's, and WaterMesh.Receive moves a level by volume
	/// / _surface, so the same volume that moves the chamber by 1 moves a reach by only 0.001; the
	/// reaches therefore stay almost at their levels while the chamber fills or empties.
	/// </summary>
	const float REACH_SURFACE = 10000, CHAMBER_SURFACE = 10;
	/// <summary>
	/// Upstream is at larger x, so the order is start (11), upstream gate (5), downstream gate
	/// (-9), then the finish at -30; the boat's course runs from larger x to smaller, which is
	/// downstream.
	/// </summary>
	const float GATE_UPSTREAM_X = 5, GATE_DOWNSTREAM_X = -9, BOAT_START_X = 11, OBJECTIVE_X = -30;
	/// <summary>
	/// SLOT_LAYER is both the slots' layer and, as 1 &lt;&lt; 8 = 256, the pieces' ray mask;
	/// DRAG_STEPS is how many frames and mouse moves one DragPiece takes.
	/// </summary>
	const int SLOT_LAYER = 8, DRAG_STEPS = 10;
	/// <summary>
	/// The drop point for "none": the slots sit at y = 0 and their 2-unit boxes reach only y = 1,
	/// so the camera's ray at y = 5 meets no slot.
	/// </summary>
	static readonly Vector3 NOWHERE = new Vector3(0, 5, 0);
	/// <summary>
	/// BuildCommandes indexes these labels with (int) command, so they must stay in the order of
	/// ActualCommand, one per member.
	/// </summary>
	static readonly string[] LABELS =
	{
		"Ouvrir la porte amont", "Fermer la porte amont", "Ouvrir la porte aval", "Fermer la porte aval",
		"Ouvrir la vanne amont", "Fermer la vanne amont", "Ouvrir la vanne aval", "Fermer la vanne aval",
		"Faire entrer le bateau", "Faire sortir le bateau", "Attendre que l'eau monte", "Attendre que l'eau descende",
		"Attendre une seconde"
	};

	/// <summary>
	/// Set by BuildEcluses and read by OnAnimationFinished when the animation ends.
	/// </summary>
	static AutoBoat _autoBoat;

	/// <summary>
	/// The position is set after SetParent and is a world position, so a child lands at the given x
	/// and y whatever its parent, always at z = 0.
	/// </summary>
	static GameObject Make(string name, Transform parent, float x, float y, params Type[] components)
	{
		var made = new GameObject(name, components);
		made.transform.SetParent(parent);
		made.transform.position = new Vector3(x, y, 0);
		return made;
	}

	static Text MakeText(Transform parent, string name, string text)
	{
		// The label is placed on its parent's position.
		Text label = Make(name, parent, parent.position.x, parent.position.y, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		label.text = text;
		return label;
	}

	static Button MakeButton(Transform parent, string name, float x, float y, UnityAction onClick)
	{
		Button button = Make(name, parent, x, y, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
		// The caption is the button's own name, which FindButton in Program.cs also uses to find
		// the button.
		MakeText(button.transform, "Texte", name);
		button.onClick.AddListener(onClick);
		return button;
	}

	/// <summary>The upstream reach, the chamber and the downstream reach, with the gates between them.</summary>
	static WaterGate[] BuildLock(out WaterMesh chamber)
	{
		// The chamber starts at the downstream reach's level, so both downstream bodies start
		// level and only the upstream reach differs.
		WaterMesh upstream = MakeWater("Bief amont", CodeCommand.WATER_UP_LEVEL, REACH_SURFACE);
		chamber = MakeWater("Sas", CodeCommand.WATER_DOWN_LEVEL, CHAMBER_SURFACE);
		WaterMesh downstream = MakeWater("Bief aval", CodeCommand.WATER_DOWN_LEVEL, REACH_SURFACE);
		// Callers take index 0 as the upstream gate and index 1 as the downstream one; each gate
		// receives its upper body first because WaterGate counts flow as positive towards its
		// downstream water.
		return new[] { MakeGate("Porte amont", GATE_UPSTREAM_X, upstream, chamber), MakeGate("Porte aval", GATE_DOWNSTREAM_X, chamber, downstream) };
	}

	static WaterMesh MakeWater(string name, float level, float surface)
	{
		// The object's y is the water level, since AverageWaterLevel reads transform.position.y.
		WaterMesh water = Make(name, null, 0, level, typeof(WaterMesh)).GetComponent<WaterMesh>();
		water._surface = surface;
		return water;
	}

	static WaterGate MakeGate(string name, float x, WaterMesh upstream, WaterMesh downstream)
	{
		// Door gets its moving parts before any WaterGate exists; DoorAnimator, which WaterGate
		// requires, poses these transforms each Update.
		Door door = Make(name, null, x, 0, typeof(Door)).GetComponent<Door>();
		door.door = Make("Battant", door.transform, x, 0).transform;
		door.vanne = Make("Vanne", door.transform, x, 0).transform;
		door.valve = Make("Volant", door.transform, x, 1).transform;
		// With containValve set, DoorAnimator also turns the wheel in proportion to the valve
		// opening.
		door.containValve = true;
		// No DoorAnimator is added explicitly; the later GetComponent<DoorAnimator> calls rely on
		// WaterGate's RequireComponent having added one.
		WaterGate gate = door.gameObject.AddComponent<WaterGate>();
		gate._upstreamWater = upstream;
		gate._downstreamWater = downstream;
		return gate;
	}

	/// <summary>Programming the lock: the boat goes down through it.</summary>
	static void BuildCommandes()
	{
		WaterMesh chamber;
		WaterGate[] gates = BuildLock(out chamber);
		DebugWaterObserver observer = Make("Observateur", null, 0, 0, typeof(DebugWaterObserver)).GetComponent<DebugWaterObserver>();
		// This must run after BuildLock, so that the three bodies just made are the ones found.
		observer._observedWaterMeshes = Object.FindObjectsOfType<WaterMesh>();
		observer._totalVolumeCurve = new AnimationCurve();
		observer._totalInfluxCurve = new AnimationCurve();
		Make("Triche", null, 0, 0, typeof(Cheater));

		GameObject boat = Make("Bateau", null, BOAT_START_X, 0, typeof(Rigidbody), typeof(Collider));
		// The stub's colliders are boxes that do not turn with their object, so the boat's 6-unit
		// length below lies along world x, the direction it travels.
		boat.transform.eulerAngles = new Vector3(0, 90, 0);
		// In the stub Rigidbody, a drag of 1 scales the velocity by 1 - 1 * step on each fixed
		// step, so the boat slows unless it is pushed.
		boat.GetComponent<Rigidbody>().drag = 1;
		boat.GetComponent<Rigidbody>().angularDrag = 1;
		boat.GetComponent<Collider>().size = new Vector3(6, 1, 2);
		Make("Coque", boat.transform, BOAT_START_X, 0, typeof(MeshRenderer));
		BoatControl control = boat.AddComponent<BoatControl>();
		control.gateUpstream = gates[0];
		control.gateDownstream = gates[1];
		// The finish lies at x = -30, beyond the downstream gate at -9, matching
		// _boatGoesDownwards below.
		control.objective = Make("Arrivée", null, OBJECTIVE_X, 0, typeof(Collider)).GetComponent<Collider>();

		Transform canvas = Make("Canvas", null, 0, 0, typeof(RectTransform), typeof(Canvas)).transform;
		GameObject panel = Make("Programme", canvas, 700, 400, typeof(RectTransform));
		((RectTransform) panel.transform).sizeDelta = new Vector2(300, 800);
		CodeEditor editor = panel.AddComponent<CodeEditor>();
		editor._codingPanel = (RectTransform) panel.transform;
		// The layout group stacks its active children in the order they are created: the start
		// text, the empty slot, then the end text, so the empty slot lies between them.
		editor._codingParent = (RectTransform) Make("Contenu", panel.transform, 700, 780, typeof(RectTransform), typeof(VerticalLayoutGroup)).transform;
		MakeText(editor._codingParent, "Début", "Début du programme");
		editor._emptySlot = Make("Emplacement vide", editor._codingParent, 700, 780, typeof(RectTransform));
		MakeText(editor._codingParent, "Fin", "Fin du programme");

		Transform bag = Make("Sac", canvas, 200, 780, typeof(RectTransform), typeof(VerticalLayoutGroup)).transform;
		// One block per command, in enum order; Program.AddBlock drags the block of a command that
		// is still InBag.
		foreach (ActualCommand command in Enum.GetValues(typeof(ActualCommand)))
		{
			GameObject block = Make(command.ToString(), bag, 200, 780, typeof(RectTransform), typeof(CanvasGroup), typeof(Shadow));
			block.GetComponent<Shadow>().enabled = false;
			CodeCommand code = block.AddComponent<CodeCommand>();
			code._actualCommand = command;
			code._progressBar = Make("Progression", block.transform, 200, 780, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
			MakeText(block.transform, "Text", LABELS[(int) command]);
		}

		CodeInterpreter interpreter = Make("Interpréteur", null, 0, 0, typeof(CodeInterpreter)).GetComponent<CodeInterpreter>();
		interpreter._gateUpstream = gates[0].GetComponent<DoorAnimator>();
		interpreter._gateDownstream = gates[1].GetComponent<DoorAnimator>();
		interpreter._boatControl = control;
		interpreter._waterMeshInCenterOfLock = chamber;
		interpreter._boatGoesDownwards = true;
		// The three buttons share a place; each program state shows only one of them.
		GameObject start = MakeButton(canvas, "Démarrer", 400, 40, interpreter.StartProgram).gameObject;
		GameObject stop = MakeButton(canvas, "Arrêter", 400, 40, interpreter.InterruptProgram).gameObject;
		GameObject reset = MakeButton(canvas, "Recommencer", 400, 40, interpreter.ResetProgram).gameObject;
		// Indexed by (int) ProgramState: Editing shows Démarrer and allows dragging, Running shows
		// Arrêter, and Finished and Error both show Recommencer.
		interpreter._settingsPerState = new[]
		{
			new ProgramStateSettings { _activeObjects = new[] { start }, _canDrag = true },
			new ProgramStateSettings { _activeObjects = new[] { stop } },
			new ProgramStateSettings { _activeObjects = new[] { reset } },
			new ProgramStateSettings { _activeObjects = new[] { reset } }
		};

		AlertWindow alert = Make("Alerte", canvas, 400, 400, typeof(RectTransform), typeof(AlertWindow)).GetComponent<AlertWindow>();
		// The message popup and the win popup start hidden; Program.Screen prints them only while
		// they are active.
		alert.popup = Make("Message", alert.transform, 400, 400, typeof(RectTransform));
		alert.windowText = MakeText(alert.popup.transform, "Texte", "");
		alert.button = MakeButton(alert.popup.transform, "OK", 400, 300, alert.Close);
		// The caption is the Text that MakeButton put under the button.
		alert.buttonText = alert.button.GetComponentInChildren<Text>();
		alert.popup.SetActive(false);
		alert.popupWin = Make("Bravo", alert.transform, 400, 400, typeof(RectTransform));
		MakeText(alert.popupWin.transform, "Texte", "Bravo ! Le bateau a franchi l'écluse.");
		alert.popupWin.SetActive(false);
	}

	/// <summary>Watching a boat go down through the lock.</summary>
	static void BuildEcluses()
	{
		WaterMesh chamber;
		// The animators keep BuildLock's order: index 0 upstream, index 1 downstream.
		DoorAnimator[] gates = BuildLock(out chamber).Select(g => g.GetComponent<DoorAnimator>()).ToArray();
		// The two places the boat advances to, taken from CodeCommand's positions.
		Transform inside = Make("Dans le sas", null, CodeCommand.SHIP_CENTER_POSITION, 0).transform;
		Transform outside = Make("Sortie", null, CodeCommand.SHIP_DOWNSTREAM_POSITION, 0).transform;
		GameObject boat = Make("Bateau", null, BOAT_START_X, 0);
		Make("Coque", boat.transform, BOAT_START_X, 0, typeof(MeshRenderer));
		_autoBoat = boat.AddComponent<AutoBoat>();
		_autoBoat.autoLaunch = true;
		// Each gate is passed the same way: open its valve and wait 7 seconds for the levels to
		// meet, open the door, move the boat, and, at the upstream gate only, close door and valve
		// behind it; at the end the boat is made inactive.
		_autoBoat.steps = new List<AnimationStep>
		{
			Step(AnimationStep.ActionType.OpenValve, gates[0], 1), Step(AnimationStep.ActionType.Wait, null, 7),
			Step(AnimationStep.ActionType.OpenGate, gates[0], 2.5f), Step(AnimationStep.ActionType.AdvanceBoat, null, 0, inside),
			Step(AnimationStep.ActionType.CloseGateAndValve, gates[0], 2.5f),
			Step(AnimationStep.ActionType.OpenValve, gates[1], 1), Step(AnimationStep.ActionType.Wait, null, 7),
			Step(AnimationStep.ActionType.OpenGate, gates[1], 2.5f), Step(AnimationStep.ActionType.AdvanceBoat, null, 0, outside),
			Step(AnimationStep.ActionType.SetInactive, null, 0)
		};
	}

	/// <summary>
	/// The target is left null for steps that do not move the boat.
	/// </summary>
	static AnimationStep Step(AnimationStep.ActionType type, DoorAnimator gate, float waitTime, Transform target = null)
	{
		return new AnimationStep { type = type, associatedGate = gate, waitTime = waitTime, associatedTarget = target };
	}

	/// <summary>
	/// Main subscribes this to AutoBoat.OnAnimationFinished; it prints each gate's door and valve
	/// and the boat's position, then quits.
	/// </summary>
	static void OnAnimationFinished()
	{
		foreach (DoorAnimator gate in Object.FindObjectsOfType<DoorAnimator>())
			Console.WriteLine(gate.gameObject.name + " : porte " + (gate.isDoorOpen ? "ouverte" : "fermée") + ", vanne " + (gate.isVanneOpen ? "ouverte" : "fermée"));
		Console.WriteLine("Bateau : " + _autoBoat.transform.position + (_autoBoat.gameObject.activeSelf ? "" : ", inactif"));
		Application.Quit();
	}

	/// <summary>Building the lock: pieces are dragged between the slots, or to the bin.</summary>
	static void BuildConstruire()
	{
		// The stub camera looks along +z, and a screen pixel is a world unit from its position, so
		// at the origin a mouse position equals the world x and y the ray passes through.
		Make("Main Camera", null, 0, 0, typeof(Camera)).transform.position = new Vector3(0, 0, -10);
		Make("DraggingCanvas", null, 0, 0, typeof(DraggingCanvas));
		((RectTransform) Make("Poubelle", null, 15, 0, typeof(RectTransform), typeof(Bin)).transform).sizeDelta = new Vector2(2, 2);
		ElementList list = Make("Liste", null, 0, -6, typeof(ElementList)).GetComponent<ElementList>();
		// Pieces are made in enum order at x = 3 * type, so _pieces[(int) type] is the piece of
		// that type, as Slot.OnDropObject expects.
		list._pieces = Enum.GetValues(typeof(ElementType)).Cast<ElementType>().Select(t => MakePiece(t, list.transform, 3 * (int) t, -6).gameObject).ToArray();
		foreach (string name in new[] { "A", "B", "C", "D" })
		{
			// A, B, C and D fall at x = 0, 3, 6 and 9.
			float x = 3 * (name[0] - 'A');
			Slot slot = Make(name, null, x, 0, typeof(Collider), typeof(Slot)).GetComponent<Slot>();
			// On layer 8, the slots are what the pieces' 1 << 8 ray mask finds.
			slot.gameObject.layer = SLOT_LAYER;
			slot.GetComponent<Collider>().size = new Vector3(2, 2, 2);
			slot._highlight = Make("Surbrillance", slot.transform, x, 0);
			slot._highlight.SetActive(false);
			if (name != "D")
			{
				// A, B and C start with Gate, Valve and Wall, the letter's offset cast to
				// ElementType; D starts empty.
				slot._piece = MakePiece((ElementType) (name[0] - 'A'), slot.transform, x, 0);
				slot._piece.slot = slot;
			}
		}
	}

	static BuildingDragger MakePiece(ElementType type, Transform parent, float x, float y)
	{
		BuildingDragger piece = Make(type.ToString(), parent, x, y, typeof(Collider), typeof(BuildingDragger)).GetComponent<BuildingDragger>();
		piece.type = type;
		piece.slotLayer = 1 << SLOT_LAYER;
		Make("Modèle", piece.transform, x, y, typeof(MeshRenderer));
		return piece;
	}

	/// <summary>Press on the piece in the slot, move the mouse to the target slot, the bin or empty
	/// ground, release: as Unity and the level's event triggers would call them.</summary>
	static bool DragPiece(string from, string to)
	{
		Slot source = Object.FindObjectsOfType<Slot>().FirstOrDefault(s => s.gameObject.name == from);
		Slot target = Object.FindObjectsOfType<Slot>().FirstOrDefault(s => s.gameObject.name == to);
		// Fails when the source slot is unknown or empty, or when the target is neither a slot nor
		// "bin" nor "none".
		if (!source || !source._piece || !target && to != "bin" && to != "none")
			return false;
		Vector3 start = source.transform.position;
		Vector3 end = target ? target.transform.position : to == "bin" ? Bin.Instance.transform.position : NOWHERE;
		BuildingDragger piece = source._piece;
		// The mouse is placed on the piece before the press, so the drag starts from the piece's
		// own position.
		Input.mousePosition = start;
		piece.OnMouseDown();
		for (int step = 1; step <= DRAG_STEPS; step++)
		{
			// Each step runs a frame and then moves the mouse by a tenth of the way; from A to D
			// the mouse passes x = 0.9, 1.8, and so on up to 9.
			Host.Frame();
			Input.mousePosition = start + (end - start) * ((float) step / DRAG_STEPS);
			bool overBin = RectTransformUtility.RectangleContainsScreenPoint((RectTransform) Bin.Instance.transform, Input.mousePosition, null);
			// The bin hears only changes, entering or leaving once, as a pointer-enter and
			// pointer-exit trigger would tell it.
			if (overBin && !Bin.Instance.cursorIsOnBin)
				Bin.Instance.OnEnter();
			else if (!overBin && Bin.Instance.cursorIsOnBin)
				Bin.Instance.OnExit();
			piece.OnMouseDrag();
		}
		// The release happens at the end point, after the last drag.
		piece.OnMouseUp();
		return true;
	}
}

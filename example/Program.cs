// The start: `dotnet run --project example -- N`, like the game's own `<exe> N`. It registers the
// levels that Levels.cs builds, as the engine's scenes would, runs the engine stand-in's frames, and
// plays the player's actions read from standard input, one a line, as the mouse would. After each
// action it prints what the screen then shows that changed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

public static partial class Program
{
	/// <summary>A program that never ends stops being waited for after this long.</summary>
	const float LONGEST_WAIT = 300;

	static List<string> _shown = new List<string>();

	public static void Main()
	{
		Register();
		AutoBoat.OnAnimationFinished += OnAnimationFinished;
		Host.Load(0);
		while (!Host.Quitting && Application.loadedLevel == 0)
			Host.Frame();
		if (Host.Quitting)
			return;
		Settle();
		Console.WriteLine("Niveau : " + Host.LevelName);
		if (Host.LevelName == "MenuEcluses3")
			RunFor(LONGEST_WAIT);
		Show();
		string line;
		while (!Host.Quitting && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			Console.WriteLine("> " + line);
			if (!Play(words))
				Console.WriteLine("(rien ne se passe)");
			Settle();
			Show();
		}
	}

	/// <summary>The levels in build order, as the engine's build settings list the scenes.</summary>
	internal static void Register()
	{
		Host.AddLevel("Boot", () => new GameObject("Launcher").AddComponent<AnimationLauncher>());
		Host.AddLevel("MenuConstruire", BuildConstruire);
		Host.AddLevel("MenuCommandes", BuildCommandes);
		Host.AddLevel("MenuEcluses3", BuildEcluses);
	}

	/// <summary>Plays one action; false when it cannot be done on this screen.</summary>
	internal static bool Play(string[] words)
	{
		int number = 0;
		float seconds;
		ActualCommand command;
		bool programming = CodeEditor.Instance;
		switch (words[0])
		{
			case "add":
				return programming && words.Length > 1 && Enum.TryParse(words[1], out command)
					&& (words.Length == 2 || int.TryParse(words[2], out number)) && AddBlock(command, words.Length == 2 ? int.MaxValue : number);
			case "remove":
				return programming && words.Length > 1 && int.TryParse(words[1], out number) && number >= 1 && number <= CodeEditor.Instance.Commands.Count
					&& DragBlock(CodeEditor.Instance.Commands[number - 1], Vector3.zero);
			case "start":
				return Click(FindButton("Démarrer"));
			case "stop":
				return Click(FindButton("Arrêter"));
			case "reset":
				return Click(FindButton("Recommencer"));
			case "ok":
				return programming && Click(AlertWindow.Instance.button);
			case "wait":
				if (words.Length < 2 || !float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
					return false;
				RunFor(seconds);
				return true;
			case "drag":
				return words.Length == 3 && DragPiece(words[1], words[2]);
		}
		return false;
	}

	static void RunFor(float seconds)
	{
		for (float time = 0; time < seconds && !Host.Quitting; time += Host.FRAME_TIME)
			Host.Frame();
	}

	/// <summary>Lets the game run a little, and a running program until it ends or stops.</summary>
	internal static void Settle()
	{
		RunFor(0.2f);
		for (float time = 0; time < LONGEST_WAIT && Object.FindObjectsOfType<CodeCommand>().Any(c => c.IsRunning); time += Host.FRAME_TIME)
			Host.Frame();
	}

	/// <summary>Prints the lines of the screen that were not shown before.</summary>
	static void Show()
	{
		List<string> screen = Screen().ToList();
		foreach (string line in screen.Where(l => !_shown.Contains(l) || l.StartsWith("Emplacement")))
			Console.WriteLine(line);
		_shown = screen;
	}

	internal static IEnumerable<string> Screen()
	{
		if (CodeEditor.Instance)
		{
			List<CodeCommand> program = CodeEditor.Instance.Commands;
			yield return "Programme : " + (program.Count == 0 ? "(vide)" : string.Join(", ", program.Select(c => c.Text)));
		}
		AlertWindow alert = AlertWindow.Instance;
		if (alert && alert.popup.activeSelf)
			yield return "Message : " + alert.windowText.text.Replace("\n", " ") + " [" + alert.buttonText.text + "]";
		if (alert && alert.popupWin.activeSelf)
			yield return "Gagné : " + alert.popupWin.GetComponentInChildren<Text>().text;
		foreach (Slot slot in Object.FindObjectsOfType<Slot>())
			yield return "Emplacement " + slot.gameObject.name + " : " + (slot._piece ? slot._piece.type.ToString() : "vide");
	}

	static Button FindButton(string name)
	{
		return Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == name);
	}

	static bool Click(Button button)
	{
		if (!button || !button.gameObject.activeInHierarchy || !button.interactable)
			return false;
		button.onClick.Invoke();
		return true;
	}

	/// <summary>Drags the bag's block into the program so that it lands at the given place.</summary>
	static bool AddBlock(ActualCommand command, int place)
	{
		CodeCommand block = Object.FindObjectsOfType<CodeCommand>().FirstOrDefault(c => c._actualCommand == command && c.MyCommandState == CommandState.InBag);
		if (!block || place < 1)
			return false;
		List<CodeCommand> program = CodeEditor.Instance.Commands;
		Vector3 target = CodeEditor.Instance._codingPanel.position;
		float spacing = CodeEditor.Instance._codingParent.GetComponent<VerticalLayoutGroup>().spacing;
		if (place <= program.Count)
			target.y = program[place - 1].transform.position.y + spacing / 2;
		else if (program.Count > 0)
			target.y = program[program.Count - 1].transform.position.y - spacing / 2;
		return DragBlock(block, target);
	}

	/// <summary>Press on the block, move the mouse to the target, release: as the block's event
	/// triggers would call it. A block that does not take the mouse cannot be dragged.</summary>
	static bool DragBlock(CodeCommand block, Vector3 target)
	{
		if (!block.GetComponent<CanvasGroup>().blocksRaycasts)
			return false;
		Input.mousePosition = block.transform.position;
		block.DragBegin();
		Host.Frame();
		Input.mousePosition = target;
		block.DragOn();
		Host.Frame();
		block.DragEnd();
		return true;
	}
}

// The game's jobs, played through the example's levels as the player's actions drive them, or in a
// small scene of their own. The engine stand-in is one global state: no two tests run at once.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	/// <summary>
	/// The ten actions of a full passage, in order, joined by '|': Do splits them into separate
	/// actions, and Run turns each '|' into a newline so the console game reads one action per
	/// line.
	/// </summary>
	const string WINNING = "add OpenValveUpstream|add WaitWaterUp|add OpenPortalUpstream|add ShipEnter|add ClosePortalUpstream"
		+ "|add CloseValveUpstream|add OpenValveDownstream|add WaitWaterDown|add OpenPortalDownstream|add ShipLeave";

	/// <summary>
	/// Runs before the first test creates an instance, so the levels are registered before any Play
	/// loads one.
	/// </summary>
	static GameTests()
	{
		Program.Register();
	}

	/// <summary>Loads the level, then plays the actions; returns what the screen shows.</summary>
	static string Play(string level, string actions = "")
	{
		// Application.LoadLevel only records the pending index; the Host.Frame that follows does
		// the load at the end of that frame, so the level exists before Settle and the actions
		// run.
		Application.LoadLevel(level);
		Host.Frame();
		Program.Settle();
		return Do(actions);
	}

	/// <summary>Each action as the example plays it, then the wait for the game to settle.</summary>
	static string Do(string actions)
	{
		// RemoveEmptyEntries lets an empty string play nothing and just return the screen; each
		// action is split into words, so "add OpenValveUpstream 1" reaches Program.Play as three
		// words.
		foreach (string action in actions.Split('|', StringSplitOptions.RemoveEmptyEntries))
		{
			Program.Play(action.Split(' '));
			Program.Settle();
		}
		return string.Join("\n", Program.Screen());
	}

	static void RunFor(float seconds)
	{
		// Counts elapsed seconds in steps of one frame, so 0.5 gives about 25 frames; float
		// accumulation can add one more.
		for (float time = 0; time < seconds; time += Host.FRAME_TIME)
			Host.Frame();
	}

	static IEnumerable<string> Buttons()
	{
		// Only buttons on active objects are listed, because FindObjectsOfType skips objects that
		// are not active in the hierarchy.
		return Object.FindObjectsOfType<Button>().Select(b => b.gameObject.name);
	}

	/// <summary>Runs the built example as the game's `&lt;exe&gt; N` with the player's input.</summary>
	static string Run(string input, params string[] arguments)
	{
		// Starts example.dll from the test output folder through dotnet; closing standard input
		// after writing lets the game reach the end of its input, and ReadToEnd waits until its
		// output closes.
		var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
		arguments.ToList().ForEach(start.ArgumentList.Add);
		using (Process process = Process.Start(start))
		{
			process.StandardInput.Write(input.Replace('|', '\n'));
			process.StandardInput.Close();
			return process.StandardOutput.ReadToEnd();
		}
	}

	/// <summary>What the action writes to the console, with the answer on standard input.</summary>
	static string Console(string answer, Action action)
	{
		// The console is process-wide, so both streams are swapped in and restored in the finally
		// block even when the action throws, so later tests still write to the real console.
		TextWriter output = System.Console.Out;
		TextReader input = System.Console.In;
		var written = new StringWriter();
		System.Console.SetOut(written);
		System.Console.SetIn(new StringReader(answer));
		try
		{
			action();
		}
		finally
		{
			System.Console.SetOut(output);
			System.Console.SetIn(input);
		}
		return written.ToString();
	}

	[Fact]
	public void StartLoadsTheLevelOfItsNumberOrRefuses()
	{
		// Argument "7" loads MenuConstruire like "0"; with no argument or a non-number, the whole
		// output is only the refusal line.
		Assert.Contains("Niveau : MenuConstruire", Run("", "0"));
		Assert.Contains("Niveau : MenuCommandes", Run("", "1"));
		Assert.Contains("Niveau : MenuConstruire", Run("", "7"));
		Assert.Equal("Incorrect parameter", Run("").Trim());
		Assert.Equal("Incorrect parameter", Run("", "mot").Trim());
	}

	[Fact]
	public void WinningProgramOpensTheWinPopup()
	{
		string output = Run(WINNING + "|start", "1");
		// The substring starts at the first listing of the last command's label, so the assertion
		// checks that the win line follows directly after the echoed start.
		Assert.Contains("> start\nGagné : ", output.Substring(output.IndexOf("Faire sortir le bateau\n")));

		// The engine's thrust is the same whether a physics step lasts a frame or half of one.
		var speeds = new List<float>();
		// fixedDeltaTime is global, so it is restored in the finally block; with half a frame per
		// step, each Host.Frame runs two FixedUpdate and physics steps instead of one.
		float defaultStep = Time.fixedDeltaTime;
		try
		{
			foreach (float step in new[] { Host.FRAME_TIME, Host.FRAME_TIME / 2 })
			{
				Play("MenuCommandes");
				Time.fixedDeltaTime = step;
				BoatControl.Instance.FullSpeedAhead = true;
				RunFor(0.5f);
				speeds.Add(BoatControl.Instance.GetComponent<Rigidbody>().velocity.x);
			}
		}
		finally
		{
			Time.fixedDeltaTime = defaultStep;
		}
		// Both runs last 0.5 s, that is 25 fixed steps in the first and 50 in the second; their x
		// speeds must agree within 0.05.
		Assert.Equal(speeds[0], speeds[1], 0.05);
	}

	[Fact]
	public void AnimationTakesTheBoatDownThroughTheLock()
	{
		string output = Run("", "2");
		Assert.Contains("Porte aval : porte ouverte", output);
		Assert.Contains("Bateau : (-17.00, 0.00, 0.00), inactif", output);
	}

	[Fact]
	public void DraggedPieceMovesToSlotOrBinOrGoesBack()
	{
		// Dragging slot A onto B leaves A empty and B holding the Gate; dragging B to the bin then
		// empties B while C keeps its Wall.
		Assert.Contains("Emplacement A : vide\nEmplacement B : Gate\nEmplacement C : Wall", Play("MenuConstruire", "drag A B"));
		Assert.Contains("Emplacement B : vide\nEmplacement C : Wall", Do("drag B bin"));
		// The third slot found is held so that after dragging its piece onto nothing we can check
		// it went back: same position and the slot as parent.
		Slot slot = Object.FindObjectsOfType<Slot>()[2];
		Assert.Contains("Emplacement C : Wall\nEmplacement D : vide", Do("drag C none"));
		Assert.Equal(slot.transform.position.ToString(), slot._piece.transform.position.ToString());
		Assert.Same(slot.transform, slot._piece.transform.parent);
	}

	[Fact]
	public void MistakesShowTheirMessageAndStopTheProgram()
	{
		// Brings the boat into the lock, so a second ShipEnter after it meets the "already inside"
		// error.
		string inside = "add OpenValveUpstream|add WaitWaterUp|add OpenPortalUpstream|add ShipEnter|";
		var mistakes = new Dictionary<string, string>
		{
			{ "add ShipEnter", "Le bateau ne peut pas passer la porte fermée." },
			{ "add OpenPortalUpstream", "La porte ne s'ouvre pas quand le niveau d'eau est différent des deux côtés." },
			{ "add OpenValveDownstream|add OpenValveDownstream", "Vanne aval déjà ouverte." },
			{ "add ClosePortalUpstream", "Porte amont déjà fermée." },
			{ inside + "add ShipEnter", "Le bateau est déjà entré dans le sas." },
			{ "add ShipLeave", "Le bateau n'est pas dans le sas." },
			{ "add WaitWaterUp", "Le niveau d'eau ne monte pas." },
			{ "add OpenValveUpstream|add WaitWaterDown", "Le niveau d'eau ne descend pas." }
		};
		foreach (KeyValuePair<string, string> mistake in mistakes)
		{
			// Each mistake runs in a freshly loaded level, and afterwards a Recommencer button
			// must be showing.
			Assert.Contains("Message : Il y a un problème. " + mistake.Value, Play("MenuCommandes", mistake.Key + "|start"));
			Assert.Contains("Recommencer", Buttons());
		}
	}

	[Fact]
	public void EditingInsertsRemovesAndLocksWhileRunning()
	{
		// Positions are counted from 1: ShipEnter alone, OpenValveUpstream at 1 goes in front of
		// it, and Timer at 2 lands between them; "remove 2" then takes the Timer out.
		Assert.Contains("Programme : Ouvrir la vanne amont, Attendre une seconde, Faire entrer le bateau",
			Play("MenuCommandes", "add ShipEnter|add OpenValveUpstream 1|add Timer 2"));
		Assert.Contains("Programme : Ouvrir la vanne amont, Faire entrer le bateau", Do("remove 2"));
		Assert.Equal(13 + 2, Object.FindObjectsOfType<CodeCommand>().Length);
		Program.Play(new[] { "start" });
		// While the program runs, adding is refused and every command stops receiving raycasts, so
		// nothing can be dragged.
		Assert.False(Program.Play(new[] { "add", "Timer" }));
		Assert.All(Object.FindObjectsOfType<CodeCommand>(), c => Assert.False(c.GetComponent<CanvasGroup>().blocksRaycasts));
	}

	[Fact]
	public void StopHaltsTheRunAndResetKeepsTheProgram()
	{
		Play("MenuCommandes", "add Timer|add Timer|add Timer");
		// A copy of the list, so the comparisons after stop and reset are against the same command
		// objects in the same order.
		List<CodeCommand> program = CodeEditor.Instance.Commands.ToList();
		Program.Play(new[] { "start" });
		// After 1.5 s of running, stop must leave the first bar full and the others empty, and one
		// more second of frames must change nothing.
		RunFor(1.5f);
		Do("stop");
		RunFor(1);
		Assert.Equal(new[] { 1f, 0f, 0f }, program.Select(c => c._progressBar.fillAmount));
		Assert.DoesNotContain(program, c => c.IsRunning);

		// Reset keeps the same command objects in the same order, back under the editing parent
		// with empty bars; removing the first then leaves the two other timers.
		Do("reset");
		Assert.Equal(program, CodeEditor.Instance.Commands);
		Assert.All(program, c => Assert.Same(CodeEditor.Instance._codingParent, c.transform.parent));
		Assert.All(program, c => Assert.Equal(0f, c._progressBar.fillAmount));
		Assert.Contains("Programme : Attendre une seconde, Attendre une seconde", Do("remove 1"));
	}

	[Fact]
	public void BoatMeetingSomethingStopsTheProgramUnlessItArrives()
	{
		// Speed is applied towards negative x and yaw sets the boat's heading; only the objective
		// reached at speed 0 with yaw -90 counts as a win, while speed 3 is too fast and yaw 0 is
		// crosswise.
		var meetings = new (string obstacle, float speed, float yaw, string shown)[]
		{
			("berge", 0, 90, "Message : Le bateau a touché la berge. [Ok]"),
			("rocher", 0, 90, "Message : Le bateau est trop abimé pour continuer. [Ok]"),
			("arrivée", 3, 90, "Message : Le bateau est arrivé trop vite. [Ok]"),
			("arrivée", 0, 0, "Message : Le bateau est en travers, et ne peut pas continuer. [Ok]"),
			("arrivée", 0, -90, "Gagné : ")
		};
		foreach (var meeting in meetings)
		{
			Play("MenuCommandes", "add Timer|add Timer|add Timer");
			Program.Play(new[] { "start" });
			BoatControl boat = BoatControl.Instance;
			boat.transform.eulerAngles = new Vector3(0, meeting.yaw, 0);
			boat.GetComponent<Rigidbody>().velocity = new Vector3(-meeting.speed, 0, 0);
			Transform obstacle = meeting.obstacle == "arrivée" ? boat.objective.transform : new GameObject(meeting.obstacle, typeof(Collider)).transform;
			if (meeting.obstacle == "berge")
				obstacle.gameObject.AddComponent<WorldWall>().errorMessage = "Le bateau a touché la berge.";
			// Putting the obstacle on the boat's position makes them touch during the single
			// Host.Frame that follows.
			obstacle.position = boat.transform.position;
			Host.Frame();
			Assert.Contains(meeting.shown, string.Join("\n", Program.Screen()));
			// The first command is still running only in the winning case; every other meeting
			// stops the program.
			Assert.Equal(meeting.obstacle == "arrivée" && meeting.shown.StartsWith("Gagné"), CodeEditor.Instance.Commands[0].IsRunning);
		}
	}

	[Fact]
	public void ValvesMoveWaterWithoutMakingOrLosingIt()
	{
		Play("MenuCommandes");
		DebugWaterObserver observer = Object.FindObjectOfType<DebugWaterObserver>();
		// Recording is switched on before the frame that reads the starting total volume.
		observer._record = true;
		Host.Frame();
		float volume = observer._totalVolume;
		Do("add OpenValveUpstream|add WaitWaterUp|start");
		Assert.InRange(CodeInterpreter.Instance._waterMeshInCenterOfLock.AverageWaterLevel, 0.89f, 0.9f);
		int keys = observer._totalVolumeCurve.keys.Length;
		for (int frame = 0; frame < 50; frame++)
			Host.Frame();
		// Each of the 50 frames adds one influx key, so the influx curve ends 50 keys longer than
		// the volume curve was before the loop; total volume stays within 1 of its start and
		// influx within 0.5.
		Assert.Equal(keys + 50, observer._totalInfluxCurve.keys.Length);
		Assert.All(observer._totalVolumeCurve.keys, k => Assert.InRange(k.value, volume - 1, volume + 1));
		Assert.All(observer._totalInfluxCurve.keys, k => Assert.InRange(k.value, -0.5f, 0.5f));

		// With both valves open, water flows through the lock and must carry the boat more than
		// 0.5 towards negative x within 2 s.
		Play("MenuCommandes", "add OpenValveUpstream|add OpenValveDownstream|start");
		float x = BoatControl.Instance.transform.position.x;
		RunFor(2);
		Assert.True(BoatControl.Instance.transform.position.x < x - 0.5f);
	}

	[Fact]
	public void AlertWindowCallsTheLastCallbackThenLoadsTheLevel()
	{
		Play("MenuCommandes");
		int calls = 0;
		// The second Open replaces the first's callback, so Close calls only the counter: calls
		// becomes 1 and the level does not change.
		AlertWindow.Instance.Open<object>("Un", "Ok", AlertWindow.LoadLevel, 3);
		AlertWindow.Instance.Open("Deux", "Ok", () => calls++);
		AlertWindow.Instance.Close();
		Host.Frame();
		Assert.Equal(1, calls);
		Assert.Equal("MenuCommandes", Host.LevelName);

		// Here the last callback is the level load, so the counter stays at 1 and the new level
		// appears after the next frame, when the pending load runs.
		AlertWindow.Instance.Open("Trois", "Ok", () => calls++);
		AlertWindow.Instance.Open<object>("Quatre", "Ok", AlertWindow.LoadLevel, "MenuConstruire");
		AlertWindow.Instance.Close();
		Host.Frame();
		Assert.Equal(1, calls);
		Assert.Equal("MenuConstruire", Host.LevelName);
	}

	[Fact]
	public void CommentNeedsTenCharacters()
	{
		GameObject field = new GameObject("Commentaire", typeof(InputField));
		field.GetComponent<InputField>().characterLimit = 200;
		CommentInputField comment = field.AddComponent<CommentInputField>();
		comment._okButton = new GameObject("OK", typeof(Button)).GetComponent<Button>();
		comment._characterLimitText = new GameObject("Reste", typeof(Text)).GetComponent<Text>();
		comment.OnValueChanged("Court");
		// With a limit of 200, "Court" has 5 characters and leaves 195, too short for OK; "Assez
		// long" has 10 and leaves 190, which enables OK; the text is stored in both cases.
		Assert.Equal((false, "195", "Court"), (comment._okButton.interactable, comment._characterLimitText.text, Register._pupilComent));
		comment.OnValueChanged("Assez long");
		Assert.Equal((true, "190", "Assez long"), (comment._okButton.interactable, comment._characterLimitText.text, Register._pupilComent));
	}

	[Fact]
	public void BrowserStartsInTheSavedFolderAndOffersAllowedFiles()
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		File.WriteAllText(Path.Combine(folder, "plan.jpg"), "");
		File.WriteAllText(Path.Combine(folder, "notes.txt"), "");
		Directory.CreateDirectory(Path.Combine(folder, "Documents"));
		// HOME is pointed at the temporary folder, so with no saved path the browser must start in
		// its Documents folder; the empty answer closes that first prompt.
		string home = Environment.GetEnvironmentVariable("HOME");
		Environment.SetEnvironmentVariable("HOME", folder);
		new GameObject("Navigateur", typeof(BrowserController));
		Host.Frame();
		string[] chosen = null;
		Assert.StartsWith(Path.Combine(folder, "Documents"), Console("\n", () => BrowserController.Open()));

		// Once a folder is saved under pdf_path, the browser starts there, lists plan.jpg but not
		// notes.txt, and saving under the name "copie" gets the .jpg extension added.
		PlayerPrefs.SetString("pdf_path", folder);
		string shown = Console("plan.jpg\n", () => BrowserController.Open(paths => chosen = paths));
		Assert.Equal((true, false), (shown.Contains("plan.jpg"), shown.Contains("notes.txt")));
		Assert.Equal(Path.Combine(folder, "plan.jpg"), chosen.Single());
		Console("copie\n", () => BrowserController.Save(paths => chosen = paths));
		Assert.Equal(Path.Combine(folder, "copie.jpg"), chosen.Single());
		Environment.SetEnvironmentVariable("HOME", home);
	}

	[Fact]
	public void SoundsGoThroughTheAudioManagerThatOutlivesTheLevel()
	{
		Play("MenuConstruire");
		AudioCaller caller = new GameObject("Son", typeof(AudioCaller)).GetComponent<AudioCaller>();
		// AudioCaller writes the clip's name to the console through the AudioManager.
		Assert.Equal("Son : porte", Console("", () => caller.Play(new AudioClip { name = "porte" })).Trim());
		AudioSource source = Object.FindObjectOfType<AudioManager>().GetComponent<AudioSource>();
		Play("MenuCommandes");
		// The AudioSource survives the level load and is still the one the AudioManager holds.
		Assert.True(source);
		Assert.Same(source, Object.FindObjectOfType<AudioManager>().GetComponent<AudioSource>());
	}

	[Fact]
	public void CheatWinsWithBothControlKeysAndA()
	{
		Play("MenuCommandes");
		// Escape alone must not win; the loop below releases Escape and presses both Control keys
		// and A within the same frame.
		Input.SetKey(KeyCode.Escape, true);
		Host.Frame();
		Assert.DoesNotContain("Gagné", Do(""));
		foreach (KeyCode key in new[] { KeyCode.Escape, KeyCode.LeftControl, KeyCode.RightControl, KeyCode.A })
			Input.SetKey(key, key != KeyCode.Escape);
		Host.Frame();
		// Releasing the keys afterwards keeps them from staying held for the tests that follow.
		new[] { KeyCode.LeftControl, KeyCode.RightControl, KeyCode.A }.ToList().ForEach(k => Input.SetKey(k, false));
		Assert.Contains("Gagné", Do(""));
	}

	[Fact]
	public void ToggleSwapsTheIconOnEachClick()
	{
		ToggleButtonIcon toggle = new GameObject("Bascule", typeof(ToggleButtonIcon)).GetComponent<ToggleButtonIcon>();
		toggle.onIcon = new Sprite();
		toggle.offIcon = new Sprite();
		toggle.initialState = true;
		// Start runs on the first frame and shows onIcon because initialState is true; each click
		// then swaps the icon.
		Host.Frame();
		Image image = toggle.GetComponent<Image>();
		Assert.Same(toggle.onIcon, image.sprite);
		toggle.GetComponent<Button>().onClick.Invoke();
		Assert.Same(toggle.offIcon, image.sprite);
		toggle.GetComponent<Button>().onClick.Invoke();
		Assert.Same(toggle.onIcon, image.sprite);
	}

	[Fact]
	public void ShadowIsCastAfterAwake()
	{
		// No level is loading, so Awake runs during the constructor's AddComponent, and the shadow
		// mode is already set without any frame.
		GameObject hull = new GameObject("Coque", typeof(MeshRenderer), typeof(ActivateShadow));
		Assert.Equal(ShadowCastingMode.On, hull.GetComponent<Renderer>().shadowCastingMode);
	}
}

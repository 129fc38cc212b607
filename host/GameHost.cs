// The start: boots the game as the player would (the boot scene with GameStartup), runs frames at 1/60 s
// and carries out the typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HostOptions
{
	public int sdkLevel = 30;
	public bool storageReadable = true;
	public bool permissionGranted = true;
	public string country = "US";
	public string dataPath = Path.Combine(Environment.CurrentDirectory, "savedata");
	public string debugGame;
	public string remoteSettings;
	public bool adsFill = true;
	public string tournaments;

	public static HostOptions Parse(string[] args)
	{
		var o = new HostOptions();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			string v = args[i + 1];
			switch (args[i])
			{
				case "--sdk": o.sdkLevel = int.Parse(v); break;
				case "--storage": o.storageReadable = v == "readable"; break;
				case "--permission": o.permissionGranted = v == "grant"; break;
				case "--country": o.country = v; break;
				case "--data": o.dataPath = v; break;
				case "--debug-game": o.debugGame = v; break;
				case "--remote-settings": o.remoteSettings = v; break;
				case "--ads": o.adsFill = v == "fill"; break;
				case "--tournaments": o.tournaments = v; break;
				default: throw new ArgumentException("unknown option " + args[i]);
			}
		}
		return o;
	}
}

public static class GameHost
{
	public static void Start(HostOptions options)
	{
		StandIn.Reset();
		AndroidStandIn.SdkLevel = options.sdkLevel;
		AndroidStandIn.StorageReadable = options.storageReadable;
		AndroidStandIn.PermissionGranted = options.permissionGranted;
		AndroidStandIn.Permitted = false;
		AndroidStandIn.Country = options.country;
		Application.persistentDataPath = options.dataPath;
		OutsideServices.Start(options);
		if (Observers.instance == null) new GameObject("Observers").AddComponent<Observers>(); // a new program's event hubs
		Tournaments.Start(options.tournaments);
		Scenes.Register();
		if (options.debugGame != null)
		{
			// As the editor plays the "Game" scene alone: GameGlobals' debug round with that minigame.
			Resources.Load<GameGlobals>("GameGlobals").debugGameId = options.debugGame;
			StandIn.LoadNow("Game");
		}
		else
			StandIn.LoadNow(Scenes.Boot);
		StandIn.Run(0.5f);
	}

	// Carries out one typed command; returns false on quit.
	public static bool Execute(string line, TextWriter output)
	{
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		switch (w[0])
		{
			case "wait": StandIn.Run(w.Length > 1 ? Num(w[1]) : 1f); Tournaments.Settle(); break;
			case "tap":
				StandIn.Press(w.Length > 2 ? new Vector2(Num(w[1]), Num(w[2])) : centre);
				StandIn.Frame();
				StandIn.Release();
				StandIn.Frame();
				break;
			case "press": StandIn.Press(new Vector2(Num(w[1]), Num(w[2]))); StandIn.Frame(); break;
			case "move": StandIn.Move(new Vector2(Num(w[1]), Num(w[2]))); StandIn.Frame(); break;
			case "release": StandIn.Release(); StandIn.Frame(); break;
			case "swipe":
				Vector2 dir = w[1] == "up" ? Vector2.up : w[1] == "down" ? Vector2.down : w[1] == "left" ? Vector2.left : Vector2.right;
				StandIn.Press(centre);
				StandIn.Frame();
				for (int i = 1; i <= 6; i++) { StandIn.Move(centre + dir * (Screen.height / 4f) * i / 6f); StandIn.Frame(); }
				StandIn.Release();
				StandIn.Frame();
				break;
			case "twist": Twist(Num(w[1])); break;
			case "tilt": StandIn.Tilt(new Vector3(Num(w[1]), Num(w[2]), w.Length > 3 ? Num(w[3]) : -1f)); StandIn.Frame(); break;
			case "click":
				Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => (b.name == w[1] || b.GetComponentInChildren<Text>()?.text == line.Trim().Substring(5).Trim()) && b.isActiveAndEnabled && b.interactable);
				if (button == null) output.WriteLine("no active button named " + w[1]);
				else { button.onClick.Invoke(); StandIn.Frame(); }
				break;
			case "type": Type(w, output); break;
			case "key": StandIn.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); StandIn.Frame(); break;
			case "screen": output.Write(Screenshot()); break;
			case "state": output.WriteLine(State()); break;
			case "quit": Application.Quit(); break;
			default: output.WriteLine("unknown command: " + w[0]); break;
		}
		return !StandIn.QuitRequested;
	}

	static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	// `type NAME TEXT`: the player types TEXT into the text field NAME.
	static void Type(string[] w, TextWriter output)
	{
		Text field = UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.name == w[1] && t.isActiveAndEnabled);
		if (field == null) output.WriteLine("no active text named " + w[1]);
		else field.text = string.Join(" ", w.Skip(2));
	}

	// The `twist DEGREES` command: two fingers 400 px apart about the screen's centre turn by DEGREES (counter-clockwise
	// when positive), 10 degrees a frame, then lift.
	static void Twist(float degrees)
	{
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f), a0 = Vector2.zero, a1 = Vector2.zero;
		int steps = Mathf.Max(1, Mathf.CeilToInt(Mathf.Abs(degrees) / 10f));
		for (int i = 0; i <= steps; i++)
		{
			float a = degrees * i / steps * Mathf.Deg2Rad;
			Vector2 d = new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * 200f;
			Vector2 p0 = centre - d, p1 = centre + d;
			TouchPhase phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
			StandIn.Touches(new[] {
				new Touch { fingerId = 0, position = p0, deltaPosition = i == 0 ? Vector2.zero : p0 - a0, phase = phase },
				new Touch { fingerId = 1, position = p1, deltaPosition = i == 0 ? Vector2.zero : p1 - a1, phase = phase } });
			StandIn.Frame();
			a0 = p0;
			a1 = p1;
		}
		StandIn.Touches(new Touch[0]);
		StandIn.Frame();
	}

	// For the screen command: where to touch an object with a 2D collider (" @x y"), through its minigame's own camera
	// (it may move) if it has one, else the first camera, a minigame's TouchCamera, then the main one, whose view holds
	// it; "" otherwise.
	static string TapPoint(Transform t)
	{
		if (t.GetComponent<Collider2D>() == null) return "";
		Camera main = Camera.main, own = t.GetComponentInParent<BELMEZA.Minigame.MiniGame>()?.GetComponentInChildren<Camera>();
		foreach (Camera cam in own ? new[] { own } : new[] { UnityEngine.Object.FindObjectOfType<TouchCamera>()?.GetComponent<Camera>(), main }.Concat(UnityEngine.Object.FindObjectsOfType<Camera>()))
		{
			Vector3 v = cam ? cam.WorldToViewportPoint(t.position) : Vector3.zero;
			if (cam && cam.isActiveAndEnabled && cam.orthographic && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f)
				return " @" + Mathf.RoundToInt(v.x * Screen.width) + " " + Mathf.RoundToInt(v.y * Screen.height);
		}
		return "";
	}

	public static string State()
	{
		string state = "scene: " + SceneManager.GetActiveScene().name;
		GameStateManager gsm = GameStateManager.Instance;
		if (gsm == null) return state;
		state += ", state: " + gsm.GameState + ", lives: " + gsm.Lives + ", score: " + gsm.Score + ", tokens: "
			+ Inventory.Currencies.Get(Inventory.CurrencyTypes.Tokens) + (gsm.paused ? ", paused" : "");
		BELMEZA.Minigame.MinigameManager manager = BELMEZA.Minigame.MinigameManager.Instance;
		if (manager != null && manager.currentMinigame != null)
			state += ", minigame: " + manager.currentMinigame.def.id + " (" + manager.currentMinigame.state + ")";
		return state;
	}

	// The active objects of the loaded scenes, with their texts and buttons.
	public static string Screenshot()
	{
		var sb = new StringBuilder();
		for (int i = 0; i < SceneManager.sceneCount; i++)
		{
			Scene s = SceneManager.GetSceneAt(i);
			sb.AppendLine("[" + s.name + "]");
			foreach (GameObject root in s.GetRootGameObjects()) Describe(root.transform, 1, sb);
		}
		// What lives through scene loads (the minigame being played is under the minigame manager).
		Transform[] kept = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.scene.name == "DontDestroyOnLoad").ToArray();
		if (kept.Length > 0) sb.AppendLine("[DontDestroyOnLoad]");
		foreach (Transform root in kept) Describe(root, 1, sb);
		return sb.ToString();
	}

	static void Describe(Transform t, int depth, StringBuilder sb)
	{
		if (!t.gameObject.activeInHierarchy) return;
		sb.Append(new string(' ', depth * 2)).Append(t.name);
		Text text = t.GetComponent<Text>();
		if (text != null && text.enabled) sb.Append(": \"").Append(text.text).Append('"');
		if (t.GetComponent<Button>() != null) sb.Append(" [button]");
		if (t.GetComponent<SpriteRenderer>() != null) sb.Append(" (sprite ").Append(t.GetComponent<SpriteRenderer>().sprite?.name).Append(')');
		Animator animator = t.GetComponent<Animator>();
		if (animator != null && animator.enabled) sb.Append(" <").Append(animator.CurrentStateName).Append('>');
		sb.Append(TapPoint(t));
		sb.AppendLine();
		foreach (Transform child in t) Describe(child, depth + 1, sb);
	}
}

public static class Program
{
	public static void Main(string[] args)
	{
		GameHost.Start(HostOptions.Parse(args));
		string line;
		while (!StandIn.QuitRequested && (line = Console.ReadLine()) != null)
			if (!GameHost.Execute(line, Console.Out)) break;
		Tournaments.Server?.Dispose(); // a request in hand first finishes writing the server's state file
	}
}

// The host, in place of the engine's player and its scenes: it builds level 0 (the title menu) or
// level 2 (the play level), reads one input line a step, runs the frames and prints a status line.
using System;
using System.Globalization;
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
	public static void Main (string[] args) {
		// With no argument the play level (2) is built; an argument that is not an integer makes
		// int.Parse throw before anything is built, and only 0 and 2 have a Build branch.
		int level = args.Length > 0 ? int.Parse (args [0]) : 2;
		if (level != 0 && level != 2) {
			Console.Error.WriteLine ("levels: 0 (title menu), 2 (play)");
			return;
		}
		Start (level);
		string line;
		// ReadLine gives null at the end of input, which ends the run; a rejected line is reported
		// and changes nothing, and later lines are still played.
		while ((line = Console.ReadLine ()) != null) {
			if (Play (line)) {
				Console.WriteLine (Status ());
			} else {
				Console.Error.WriteLine ("can't read, skipped: " + line);
			}
		}
	}

	public static void Start (int level) {
		// The invariant culture makes float.TryParse in Play read "0.5" the same way on every
		// machine, and makes the "0.00" formats in Status print a dot.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Engine.Load calls BuildLevel, so this must be set first; Engine.Frame also calls Load
		// when a level change is asked for, so Build builds every reload too.
		Engine.BuildLevel = Build;
		Engine.Load (level);
	}

	// SECONDS LX LY RX RY [dash] [restart]: the sticks and buttons held for that many seconds.
	public static bool Play (string line) {
		// RemoveEmptyEntries lets words be separated by several spaces without producing empty
		// words that would fail to parse.
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		float[] n = new float[5];
		// All five numbers are checked before any input is set or frame run, so a short or
		// unreadable line leaves the device and the clock unchanged.
		for (int i = 0; i < 5; i++) {
			if (i >= words.Length || !float.TryParse (words [i], out n [i])) {
				return false;
			}
		}
		string[] buttons = words.Skip (5).ToArray ();
		// Except is a set difference, so repeated or reordered button words pass, but any other
		// word rejects the line.
		if (buttons.Except (new[] { "dash", "restart" }).Any ()) {
			return false;
		}
		// All four controls are set on every line, so a button not named is released, and the
		// values hold for every frame of this step.
		InputDevice device = InputManager.ActiveDevice;
		device.LeftStick.Vector = new Vector2 (n [1], n [2]);
		device.RightStick.Vector = new Vector2 (n [3], n [4]);
		device.Action2.IsPressed = buttons.Contains ("dash");
		device.Action4.IsPressed = buttons.Contains ("restart");
		// The duration becomes whole 0.02 s frames: 1 gives 50 frames and 0.1 gives 5; zero or a
		// negative duration runs no frame but still counts as read.
		for (int f = 0; f < Math.Round (n [0] / Time.deltaTime); f++) {
			Engine.Frame ();
		}
		return true;
	}

	/// <summary>
	/// Any level other than 0 gets the play objects; Main only lets 0 and 2 through.
	/// </summary>
	static void Build (int level) {
		if (level == 0) {
			Menu menu = new GameObject ("Menu").AddComponent<Menu> ();
			GameObject title = new GameObject ("Title");
			menu.Title = title.AddComponent<Text> ();
			title.AddComponent<Animator> ();
			menu.Infect = new GameObject ("Infect").AddComponent<Text> ();
			menu.GiveUp = new GameObject ("GiveUp").AddComponent<Text> ();
			menu.Help = new GameObject ("Help").AddComponent<Text> ();
			menu.button1 = new GameObject ("Button1");
			menu.button2 = new GameObject ("Button2");
			menu.button3 = new GameObject ("Button3");
			return;
		}
		// The engine keeps creation order and sends messages in it, so the manager's scripts hear
		// each message before the bar's, the player's and the enemies' scripts.
		new GameObject ("Game Manager").AddComponent<GameManagerScript> ();
		GameObject barObject = new GameObject ("InfectionBar");
		barObject.AddComponent<Slider> ();
		InfectionBar bar = barObject.AddComponent<InfectionBar> ();
		bar.Panel = new GameObject ("Panel").AddComponent<Image> ();
		bar.TheText = new GameObject ("TheText").AddComponent<Text> ();
		bar.TheText.text = "GAME OVER";
		bar.Node02 = Cell ("InfectionPoint2", -15);
		// The chain runs left to right: InfectionPoint2 at x = -15, Pos1 to Pos4 at -9, -3, 3 and
		// 9, then InfectionPoint1 at 15, all on y = 0.
		for (int i = 1; i <= 4; i++) {
			new GameObject ("Pos" + i).transform.position = new Vector3 (-15 + 6 * i, 0, 0);
		}
		bar.Node01 = Cell ("InfectionPoint1", 15);

		GameObject player = new GameObject ("Player") { tag = "Player", layer = 8 };
		player.transform.position = new Vector3 (0, -8, 0);
		// With drag 5 the engine multiplies the player's velocity by 1 / (1 + 5 × 0.02) ≈ 0.909
		// every frame.
		player.AddComponent<Rigidbody2D> ().drag = 5;
		PlayerController controller = player.AddComponent<PlayerController> ();
		controller.Col = player.AddComponent<CircleCollider2D> ();
		controller.TR = player.AddComponent<TrailRenderer> ();
		controller.DashNoise = player.AddComponent<AudioSource> ();
		controller.DeathNoise = player.AddComponent<AudioSource> ();
		controller.moveSpeed = 5;
		controller.dashPower = 5000;
		controller.Panel = bar.Panel;
		controller.TheText = bar.TheText;
		// The player and the enemies share this one DeathBlock prefab.
		controller.DeathBlock = Prefab ("DeathBlock");
		controller.PlayerDeathStuff = Prefab ("PlayerDeathStuff");
		controller.playerDeathExplosion = Prefab ("PlayerDeathExplosion");
		// The copies keep the "Trail" tag and the trigger collider, so the tests can count them by
		// tag, and an overlap with one sends OnTriggerEnter2D rather than OnCollisionEnter2D.
		GameObject trail = Prefab ("PlayerTrail");
		trail.tag = "Trail";
		trail.AddComponent<CircleCollider2D> ().isTrigger = true;
		controller.playerTrail = trail.AddComponent<ParticleSystem> ();
		controller.PlayerSprite = new GameObject ("PlayerSprite");
		// These get nothing but their Transform; they exist so they can be found by name.
		foreach (string part in new[] { "Target", "Eyes", "BlankEyes", "Pupils" }) {
			new GameObject (part);
		}
		new GameObject ("MouthOpen").AddComponent<SpriteRenderer> ();

		GameObject deathEffect = Prefab ("DeathEffect");
		for (int i = 0; i < 3; i++) {
			// The enemies start at x = -6, 0 and 6 on y = 12, and startingpos is their index, 0 to
			// 2.
			GameObject enemy = new GameObject ("Enemy" + i) { tag = "Enemy", layer = 9 };
			enemy.transform.position = new Vector3 (-6 + 6 * i, 12, 0);
			enemy.AddComponent<Rigidbody2D> ();
			enemy.AddComponent<CircleCollider2D> ();
			EnemyScript script = enemy.AddComponent<EnemyScript> ();
			script.startingpos = i;
			// 1 << 8 = 256, a mask that selects only the player's layer.
			script.colMask = 1 << player.layer;
			script.DeathEffect = deathEffect;
			script.DeathBlock = controller.DeathBlock;
		}
	}

	// A cell whose collider (1.5) meets an enemy's (0.5) before the enemy is within 1 of its centre.
	static InfectionPointScript Cell (string name, float x) {
		GameObject cell = new GameObject (name) { tag = "InfectionPoint" };
		cell.transform.position = new Vector3 (x, 0, 0);
		cell.AddComponent<CircleCollider2D> ().radius = 1.5f;
		InfectionPointScript script = cell.AddComponent<InfectionPointScript> ();
		// Both sprites start in the clean colour; the infected colour is only stored here.
		script.CellOutClean = new Color (1, 0.6f, 0.6f);
		script.CellOutInfected = new Color (0.4f, 0.8f, 0.2f);
		script.CellIn = new GameObject (name + "CellIn").AddComponent<SpriteRenderer> ();
		script.CellOut = new GameObject (name + "CellOut").AddComponent<SpriteRenderer> ();
		script.CellIn.color = script.CellOut.color = script.CellOutClean;
		script.InfectionRing = new GameObject (name + "Ring").transform;
		return script;
	}

	// Out of play until instantiated.
	static GameObject Prefab (string name) {
		GameObject prefab = new GameObject (name);
		// The GameObject constructor registers every object with the engine, so removing it here
		// keeps the prefab out of Find, messages and physics, while copies made by Instantiate are
		// registered and take part.
		Engine.objects.Remove (prefab);
		return prefab;
	}

	/// <summary>
	/// Everything is looked up by name, so the line always describes the objects that the latest
	/// load built.
	/// </summary>
	public static string Status () {
		string status = $"t={Time.time:0.00} level={Application.loadedLevel}";
		if (Application.loadedLevel == 0) {
			Menu menu = GameObject.Find ("Menu").GetComponent<Menu> ();
			return status + $" title={menu.Title.transform.localScale.x:0.0} texts={(menu.Infect.enabled && menu.GiveUp.enabled && menu.Help.enabled ? "shown" : "hidden")} buttons={(menu.button1.activeSelf && menu.button2.activeSelf && menu.button3.activeSelf ? "shown" : "hidden")}";
		}
		PlayerController player = GameObject.Find ("Player").GetComponent<PlayerController> ();
		Text text = player.TheText;
		// Facing is the sprite's rotation applied to (0, 1), so (1.00,0.00) means the sprite
		// points along +x.
		status += $" player={Place (player.transform.position)} facing={Place (player.PlayerSprite.transform.up)} dashing={player.isDashing}";
		status += $" cells={Size ("InfectionPoint2"):0.00},{Size ("InfectionPoint1"):0.00} bar={GameObject.Find ("InfectionBar").GetComponent<Slider> ().value:0.0}";
		GameObject[] enemies = GameObject.FindGameObjectsWithTag ("Enemy");
		// The count comes first, then one position per active enemy; enemies destroyed during a
		// frame have already been removed by the end of that frame.
		status += $" enemies={enemies.Length}{string.Concat (enemies.Select (e => " " + Place (e.transform.position)))}";
		// Line breaks in the message are replaced so the status stays on one output line.
		return status + $" panel={player.Panel.color.a:0.00} text=\"{text.text.Replace ('\n', ' ')}\" {text.color.a:0.00}";
	}

	static float Size (string cell) {
		return GameObject.Find (cell).GetComponent<InfectionPointScript> ().infectionSize;
	}

	/// <summary>
	/// Vector3 arguments convert implicitly, dropping z.
	/// </summary>
	static string Place (Vector2 v) {
		return $"({v.x:0.00},{v.y:0.00})";
	}
}

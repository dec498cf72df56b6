using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The objects that the game's scene would hold, made in code with every public field the scripts
/// read, and the engine's part in a run: frames, clicks, touches and what the screen shows.
/// </summary>
public class Scene
{
	public const float Frame = 1f / 60;

	public GameManager gm;
	public GameObject table;

	public static Scene Build()
	{
		Engine.Clear();
		Scene scene = new Scene();
		Camera.main = new GameObject("Main Camera").AddComponent<Camera>();
		Camera.main.transform.localPosition = new Vector3(0, 0, -1);

		GameObject audioObject = new GameObject("AudioManager");
		AudioManager audio = audioObject.AddComponent<AudioManager>();
		audio.audioSfxSource = audioObject.AddComponent<AudioSource>();
		foreach (FieldInfo f in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
			f.SetValue(audio, new AudioClip { name = f.Name });

		GameManager gm = scene.gm = new GameObject("GameManager").AddComponent<GameManager>();
		// Each public field gets a fresh object named after the field. This lets Show list panels
		// and labels by name, and lets Board tell okMaterial from noMaterial by reference. Arrays
		// are left alone; setLevel creates them.
		foreach (FieldInfo f in typeof(GameManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.FieldType == typeof(GameObject)) f.SetValue(gm, new GameObject(f.Name));
			if (f.FieldType == typeof(Text)) f.SetValue(gm, new GameObject(f.Name).AddComponent<Text>());
			if (f.FieldType == typeof(Sprite)) f.SetValue(gm, new Sprite { name = f.Name });
			if (f.FieldType == typeof(Material)) f.SetValue(gm, new Material { name = f.Name });
		}

		// Prefabs are assets, not in the scene: they stay under an inactive holder.
		GameObject prefabs = new GameObject("prefabs");
		prefabs.SetActive(false);
		foreach (GameObject prefab in new[] { gm.ball, gm.tile0, gm.tile1 })
		{
			prefab.transform.parent = prefabs.transform;
			prefab.AddComponent<SphereCollider>().radius = 0.04f;
		}
		// Only the ball gets a Renderer, because checkPositions2 sets materials on balls alone and
		// Board reads them back.
		gm.ball.AddComponent<Renderer>();

		scene.table = gm.table;
		gm.table.AddComponent<SphereCollider>();
		gm.table.AddComponent<RotateObjectJS>();

		// GameManager and Stars look these children up by name, so the names must match exactly.
		Child(gm.panel_loading_text, gm.panel_loading).AddComponent<Text>();
		Child(gm.panel_loading_button, gm.panel_loading).SetActive(false);
		Child(gm.panel_time_line, gm.panel_game).AddComponent<RectTransform>();
		foreach (GameObject star in new[] { gm.panel_time_star1, gm.panel_time_star2, gm.panel_time_star3 })
			Child(star, gm.panel_game);
		// Fifteen buttons, matching maxLevel. Each has star1 to star3, each holding an Image whose
		// sprite menuShowLevelSelect sets.
		for (int i = 1; i <= 15; i++)
		{
			GameObject button = Child(new GameObject("Button_level_" + i), gm.panel_level);
			for (int s = 1; s <= 3; s++)
				Child(new GameObject("star" + s), button).AddComponent<Image>();
		}
		for (int s = 1; s <= 3; s++)
			Child(new GameObject("star" + s), gm.panel_win_menu);

		// The first frame: Start on every script.
		Engine.Frame(0);
		return scene;
	}

	static GameObject Child(GameObject child, GameObject parent)
	{
		child.transform.parent = parent.transform;
		return child;
	}

	public void Wait(float seconds)
	{
		// Seconds are rounded to whole frames: 1 gives 60 frames, 0.005 gives none. The wait stops
		// early once Engine.running turns false.
		for (int i = 0; i < Math.Round(seconds / Frame) && Engine.running; i++)
			Engine.Frame(Frame);
	}

	// A mouse click on board cell x,y: on the ball standing there, else on the hole there.
	public void Click(int x, int y)
	{
		GameObject ball = Array.Find(gm.balls, b => b != null && b.GetComponent<Ball>().x == x && b.GetComponent<Ball>().y == y);
		// A ball in the cell takes precedence over the hole beneath it. An empty cell receives no
		// message.
		GameObject hole = Array.Find(gm.objects, o => o != null && o.GetComponent<LevelObject>().x == x && o.GetComponent<LevelObject>().y == y);
		(ball ?? hole)?.SendMessage("OnMouseDown");
	}

	// One frame with one touch at screen point x,y.
	public void Touch(TouchPhase phase, float x, float y)
	{
		// The touch lasts exactly one frame and is cleared afterwards, so a held finger needs one
		// command per frame.
		Input.touches = new[] { new Touch { phase = phase, position = new Vector2(x, y) } };
		Engine.Frame(Frame);
		Input.touches = new Touch[0];
	}

	public char[,] Board()
	{
		char[,] board = new char[gm._xsize, gm._ysize];
		for (int y = 0; y < gm._ysize; y++)
			for (int x = 0; x < gm._xsize; x++)
				board[x, y] = '#';
		foreach (LevelObject hole in gm.objects.Where(o => o != null).Select(o => o.GetComponent<LevelObject>()))
			board[hole.x, hole.y] = '.';
		foreach (GameObject ball in gm.balls.Where(b => b != null))
			board[ball.GetComponent<Ball>().x, ball.GetComponent<Ball>().y] = ball.GetComponent<Renderer>().material == gm.okMaterial ? 'o' : 'x';
		return board;
	}

	public static string Stars(params GameObject[] stars)
	{
		return string.Concat(stars.Select(s => s.activeSelf ? '*' : '.'));
	}

	// The stars among a panel's children star1 to star3 that are shown.
	public static string Stars(Transform parent)
	{
		return Stars(parent.FindChild("star1").gameObject, parent.FindChild("star2").gameObject, parent.FindChild("star3").gameObject);
	}

	// What the screen shows.
	public string Show()
	{
		StringBuilder s = new StringBuilder();
		// The sound and rotation labels show the game's settings as they stand.
		gm.showStates();
		FieldInfo[] fields = typeof(GameManager).GetFields();
		s.AppendLine("panels: " + string.Join(" ", fields.Select(f => f.GetValue(gm)).OfType<GameObject>()
			.Where(o => o.name.StartsWith("panel_") && !o.name.Contains("_time_") && o.activeInHierarchy).Select(o => o.name)));
		s.AppendLine("labels: " + string.Join(" ", fields.Select(f => f.GetValue(gm)).OfType<Text>()
			.Where(t => t.enabled).Select(t => t.gameObject.name + "=\"" + t.text + "\"")));
		if (gm.panel_loading.activeInHierarchy)
			s.AppendLine("loading: " + gm.panel_loading_text.GetComponent<Text>().text);
		s.AppendLine("time: width " + gm.panel_time_line.GetComponent<RectTransform>().sizeDelta.x.ToString("0.00")
			+ " stars " + Stars(gm.panel_time_star1, gm.panel_time_star2, gm.panel_time_star3));
		if (gm.panel_win_menu.activeSelf)
			s.AppendLine("win stars: " + Stars(gm.panel_win_menu.transform));
		// Level lines appear only while the level panel is active.
		for (int i = 1; gm.panel_level.activeSelf && i <= 15; i++)
		{
			Transform button = gm.panel_level.transform.FindChild("Button_level_" + i);
			s.AppendLine("level " + i + ": " + string.Concat(new[] { "star1", "star2", "star3" }
				.Select(n => button.FindChild(n).GetComponent<Image>().sprite == gm.starOn ? '*' : '.')));
		}
		char[,] board = Board();
		for (int y = 0; y < gm._ysize; y++)
			s.AppendLine(string.Concat(Enumerable.Range(0, gm._xsize).Select(x => board[x, y])));
		Quaternion q = table.transform.localRotation;
		s.AppendLine(string.Format("table: ({0:0.000}, {1:0.000}, {2:0.000}, {3:0.000}) length {4:0.000}",
			q.x, q.y, q.z, q.w, MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w)));
		return s.ToString();
	}
}

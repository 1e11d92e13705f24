// The start: does Unity's part. Builds the scene as the editor would hold it, runs frames, and takes
// the user's actions from standard input, one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using metaio;
using UnityEngine;
using UnityEngine.UI;

public static class Program {

	/// <summary>
	/// Build wires the scene, then one second of frames lets every component's Awake and Start run
	/// before the first input line; the loop ends when standard input does.
	/// </summary>
	public static void Main() {
		Build();
		Engine.Run(1f);
		string line;
		while ((line = Console.ReadLine()) != null) {
			Act(line);
		}
	}

	/// <summary>
	/// Sets the scripts' public fields directly, as the editor's inspector would. The scripts set
	/// their shared references in Awake, which only comes with the next Engine.Frame, so a caller
	/// must run a frame before calling into them, as Main and the tests do.
	/// </summary>
	public static MbManager Build() {
		Screen.width = 1080;
		Screen.height = 1920;
		var game = new GameObject("Manager");
		var manager = game.AddComponent<MbManager>();
		manager.trackerObject = new GameObject("Tracker");
		manager.trackerObject.AddComponent<MbTrackingCallback>();
		manager.captureScreen = new GameObject("CaptureScreen");
		manager.capturePreview = Add<Image>("Preview");
		manager.capturePreview.transform.parent = manager.captureScreen.transform;
		manager.GUICanvas = new GameObject("Canvas");
		manager.videoSlider = Add<Slider>("Slider");
		manager.recordingOverlay = new GameObject("RecordingOverlay");
		var language = game.AddComponent<MbGUILanguageManager>();
		language.pickBranaBanner = Add<Text>("Banner");
		language.shareOptions = Add<Text>("ShareOptions");
		language.moreOptions = Add<Text>("MoreOptions");
		game.AddComponent<MbRayCaster>();
		game.AddComponent<MbSelectionEffect>();
		game.AddComponent<MbTorchLight>();
		Add<Text>("Toast").gameObject.AddComponent<MbTooltipToast>();

		var picker = new GameObject("Picker");
		picker.AddComponent<MbScrollPanelManager>().bottomPosition = new Vector3(0f, -800f, 0f);
		picker.AddComponent<MbBranaGridManager>();
		Container(picker, "Chair", BranaType.Model3D);
		Container(picker, "Sunglasses", BranaType.Face2D).AddComponent<MbAnimatedBrana>().branaTexture = new Texture2D(301, 200) { name = "sunglasses" };
		Container(picker, "Hat", BranaType.Both);

		var captureMode = Add<Image>("CaptureModeIcon").gameObject.AddComponent<MbCaptureModeIcon>();
		captureMode.imageSprite = new Sprite { name = "photo" };
		captureMode.videoSprite = new Sprite { name = "video" };
		var flash = Add<Image>("FlashIcon").gameObject.AddComponent<MbFlashModeIcon>();
		flash.flashOnSprite = new Sprite { name = "flash on" };
		flash.flashOffSprite = new Sprite { name = "flash off" };
		return manager;
	}

	/// <summary>
	/// The new GameObject adds itself to Engine.scene, so everything made here is in the scene and
	/// gets frames.
	/// </summary>
	static T Add<T>(string name) where T : Component, new() {
		return new GameObject(name).AddComponent<T>();
	}

	// A picker item with its children, preview and brana prefab; the prefab is not in the scene.
	static GameObject Container(GameObject picker, string name, BranaType type) {
		var container = Add<MbBranaContainer>(name);
		container.transform.parent = picker.transform;
		Add<Image>("Image").transform.parent = container.transform;
		Add<Image>("Selection").transform.parent = container.transform;
		container.branaType = type;
		container.previewImage = new Sprite { name = name };
		container.branaPrefab = new GameObject(name + "Brana");
		// Taken out of the scene, so the prefab gets no frames and is not found by name, type or
		// collider; only its clones from Instantiate join the scene.
		Engine.scene.Remove(container.branaPrefab);
		container.branaPrefab.AddComponent<BoxCollider>();
		container.branaPrefab.AddComponent<Renderer>();
		return container.branaPrefab;
	}

	// One action, then a second of frames.
	public static void Act(string line) {
		// Empty words are dropped, so a blank line gives no words and returns at case null without
		// running frames.
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try {
			switch (words.FirstOrDefault()) {
			case null:
				return;
			case "touch":
				// One touch at the screen's centre, (540, 960) for 1080x1920; it stays until a
				// release.
				Input.touches = new[] { new Touch { position = new Vector2(Screen.width / 2, Screen.height / 2) } };
				break;
			case "release":
				Input.touches = new Touch[0];
				break;
			case "back":
				// Escape is held for exactly one frame, so a GetKey check sees one press.
				Input.key = KeyCode.Escape;
				Engine.Frame();
				Input.key = null;
				break;
			case "tilt":
				// x stays 0; a missing word throws and is reported as an unknown action.
				Input.acceleration = new Vector3(0f, Number(words[1]), Number(words[2]));
				break;
			case "wait":
				// Returns early: wait runs only its own seconds, without the extra second below.
				Engine.Run(Number(words[1]));
				return;
			case "surface":
				MetaioSDKUnity.surface = words[1] == "on";
				break;
			default:
				Call(words);
				break;
			}
			Engine.Run(1f);
		} catch (Exception e) {
			// A TargetInvocationException comes from inside the method Call invoked, so its own
			// message is shown; anything else, such as a bad number, a missing word or no matching
			// method, is reported as an unknown action.
			Console.WriteLine(e is TargetInvocationException ? e.InnerException.Message : "Unknown action: " + line);
		}
	}

	/// <summary>
	/// Invariant culture, so 2.25 parses with a dot whatever the machine's locale.
	/// </summary>
	static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

	// A public method called by name, as a UI button does: "Method [argument]" or "Object.Method [argument]".
	static void Call(string[] words) {
		// "Hat.HidePanel" gives ["Hat", "HidePanel"] and looks only on objects named Hat; a bare
		// name looks at every object in scene order, inactive ones too. DeclaredOnly skips
		// inherited methods, and the first match wins.
		var name = words[0].Split('.');
		var (component, method) = Engine.scene.Where(g => name.Length == 1 || g.name == name[0]).SelectMany(g => g.components)
			.Select(c => (c, c.GetType().GetMethod(name[^1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)))
			.First(f => f.Item2 != null);
		// Word i + 1 is converted to parameter i's type; a missing word passes the parameter's
		// DefaultValue and extra words are ignored, so "ShareImage sepia" passes "sepia".
		method.Invoke(component, method.GetParameters().Select((p, i) => i + 1 < words.Length ? Convert.ChangeType(words[i + 1], p.ParameterType) : p.DefaultValue).ToArray());
	}
}

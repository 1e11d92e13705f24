/*
 * Drives the example the way a user would: each test builds the scene through Program.Build, feeds
 * action lines through Program.Act, and checks the printed output, the scene's objects and the
 * manager's fields. The engine, the stubs and the language manager keep static state, so Launch
 * resets them before each build. Console output goes into one writer for the whole test, so counts
 * cover everything printed since the constructor, across relaunches too.
 */
using System.IO;
using System.Linq;
using metaio;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test starts the example's scene afresh in a new data folder and acts as its user.
public class JobTests {
	readonly StringWriter output = new();
	MbManager manager;

	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own temporary data folder,
	/// and PlayerPrefs and saved pictures start empty.
	/// </summary>
	public JobTests() {
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		System.Console.SetOut(output);
		Launch();
	}

	/// <summary>
	/// Static state survives between tests and between launches, so it is reset here; the data
	/// folder and the captured output are kept, which lets a second launch load the PlayerPrefs the
	/// first saved. One frame then runs the Awake and Start calls.
	/// </summary>
	void Launch() {
		Engine.Reset();
		Mixpanel.SuperProperties.Clear();
		LanguageManager.Instance = new LanguageManager();
		Everyplay.recording = Everyplay.paused = false;
		Everyplay.supported = true;
		MetaioSDKUnity.surface = true;
		MbBranaContainer.currentSelectionFrame = null;
		manager = Program.Build();
		Engine.Frame();
	}

	/// <summary>
	/// Each line runs as a line of standard input would, with its second of frames.
	/// </summary>
	static void Act(params string[] lines) => lines.ToList().ForEach(Program.Act);
	/// <summary>
	/// Occurrences in all output so far: text found twice splits it into three pieces, giving 2.
	/// </summary>
	int Count(string text) => output.ToString().Split(text).Length - 1;
	/// <summary>
	/// Searches Engine.scene directly, so inactive objects are found too; a missing name throws.
	/// </summary>
	static GameObject Find(string name) => Engine.scene.First(g => g.name == name);
	static string Sprite(string name) => Find(name).GetComponent<Image>().sprite.name;
	static bool Lit(string name) => Find(name).transform.FindChild("Selection").GetComponent<Image>().enabled;
	/// <summary>
	/// Null until the first toast is shown, then empty once a toast has ended.
	/// </summary>
	static string Toast => Find("Toast").GetComponent<Text>().text;
	/// <summary>
	/// FindObjectsOfType skips inactive objects, so only containers the picker shows are listed, in
	/// scene order.
	/// </summary>
	static string[] Visible => Object.FindObjectsOfType<MbBranaContainer>().Select(c => c.gameObject.name).ToArray();
	/// <summary>
	/// Prefabs are out of the scene, so every collider found belongs to a placed clone.
	/// </summary>
	static Transform[] Placed => Object.FindObjectsOfType<BoxCollider>().Select(c => c.transform).ToArray();

	[Fact]
	public void LaunchShowsTheTextsAndCountsTheRuns() {
		Assert.Equal("Pick a brana Share More", string.Join(" ", new[] { "Banner", "ShareOptions", "MoreOptions" }.Select(n => Find(n).GetComponent<Text>().text)));
		// Matches the JSON the Mixpanel stub prints for the launch's Camera View event, with
		// 1080x1920 from Build.
		Assert.Equal(1, Count("Camera View\",\"properties\":{\"platform\":\"Android\",\"resolution\":\"1080x1920\""));
		// Relaunching over the same data folder counts a second run.
		Launch();
		Assert.Equal(1, Count("\"NumberOfRuns\":2}"));
	}

	[Fact]
	public void PickerShowsTheBranasOfTheModeAndSlidesDown() {
		Assert.Equal(("Chair", false), (Find("Chair").transform.FindChild("Image").GetComponent<Image>().sprite.name, Lit("Chair")));
		Assert.Equal(new[] { "Chair", "Hat" }, Visible);
		// SwitchCamera has no object name, so the first component in the scene with that method
		// takes it; HidePanel is called on the Hat container.
		Act("SwitchCamera", "Hat.HidePanel");
		Assert.Equal(new[] { "Sunglasses", "Hat" }, Visible);
		Assert.Equal(-800f, Find("Picker").transform.position.y);
	}

	[Fact]
	public void PickingLightsOneFrameAndAsksForAMap() {
		Act("Chair.SelectBrana", "Hat.SelectBrana");
		Assert.Equal((false, true, "Tap the screen to map the surface"), (Lit("Chair"), Lit("Hat"), Toast));
		Assert.Empty(Placed);
	}

	[Fact]
	public void TrackingRefusesWithoutAPickOrWhenHeldUpright() {
		Act("StartTracking");
		Assert.Equal("Add branas from the picker", Toast);
		// tilt -1 0 sets an acceleration of (0, -1, 0).
		Act("Chair.SelectBrana", "tilt -1 0", "StartTracking");
		Assert.Equal((0, "Aim lower, at the surface"), (Count("instant tracking"), Toast));
	}

	[Fact]
	public void TrackingMapsAndPlacesThePickedBranaOnTheTracker() {
		Act("Chair.SelectBrana", "StartTracking");
		Assert.Equal(1, Count("instant tracking INSTANT_2D_GRAVITY_SLAM"));
		Assert.True(manager.mapCreated && manager.mapFound && manager.trackingQuality > 0f);
		Assert.Equal(("ChairBrana(Clone)", manager.trackerObject.transform), (Placed[0].gameObject.name, Placed[0].parent));
		Act("Chair.SelectBrana", "Hat.SelectBrana");
		Assert.Equal(2, Placed.Length);
	}

	[Fact]
	public void ChangeSurfaceFromTheThirdStartThatNeverTracked() {
		// surface off makes the metaio stub report a failed map and zero tracking quality to the
		// callback.
		Act("Chair.SelectBrana", "surface off", "StartTracking", "StartTracking");
		Assert.Equal(0, Count("Try another surface"));
		Act("StartTracking", "wait 3");
		Assert.Equal(1, Count("Try another surface"));
		Act("surface on", "StartTracking", "wait 3", "surface off", "StartTracking", "StartTracking");
		Assert.Equal((2, false), (Count("Try another surface"), manager.mapFound));
	}

	[Fact]
	public void SwitchingCameraChangesModeAndClears() {
		Act("Chair.SelectBrana", "StartTracking", "SwitchCamera");
		Assert.Equal((1, "FACE", BranaType.Face2D, 0), (Count("camera 1 started (BACK"), manager.currentTrackingMode, manager.currentBranaMode, Placed.Length));
		Assert.True(manager.selectedBrana == null && manager.lastSelectedBrana == null && !manager.mapFound);
		Assert.Equal("Add branas from the picker", Toast);
		Act("SwitchCamera");
		Assert.Equal(("INSTANT_2D_GRAVITY_SLAM", BranaType.Model3D), (manager.currentTrackingMode, manager.currentBranaMode));
	}

	[Fact]
	public void FaceBranaIsHalfItsTextureAndAPickClearsIt() {
		Find("Sunglasses").GetComponent<MbBranaContainer>().branaPrefab.layer = 5;
		Act("SwitchCamera", "Sunglasses.SelectBrana", "StartTracking");
		var brana = Placed.Single();
		Assert.Equal("(150, 100, 1) 0 sunglasses", $"{brana.localScale} {brana.gameObject.layer} {brana.renderer.material.mainTexture.name}");
		Act("Hat.SelectBrana");
		Assert.Empty(Placed);
	}

	[Fact]
	public void CaptureModeAlternatesAndTheIconFollows() {
		Act("ToggleCaptureMode");
		Assert.Equal((CaptureMode.CaptureVideo, "video"), (manager.captureMode, Sprite("CaptureModeIcon")));
		Find("CaptureModeIcon").GetComponent<MbCaptureModeIcon>().invertFeedback = true;
		Act("ToggleCaptureMode");
		Assert.Equal((CaptureMode.CaptureImage, "video"), (manager.captureMode, Sprite("CaptureModeIcon")));
	}

	[Fact]
	public void CaptureRefusesWithoutAPlacedBrana() {
		Act("StartCapture");
		Assert.Equal("Add a brana to take a photo", Toast);
		Act("ToggleCaptureMode", "StartCapture");
		Assert.Equal(("Add a brana to record a video", false), (Toast, manager.isRecording));
	}

	// A second capture during the first restarts it.
	void TakePhoto() {
		Act("Chair.SelectBrana", "StartTracking");
		manager.StartCapture();
		Act("StartCapture");
		// Checked before any wait: MbSelectionEffect stays off while manager.isTakingPicture is
		// true.
		Assert.False(manager.GetComponent<MbSelectionEffect>().enabled);
		Act("wait 2");
	}

	[Fact]
	public void PhotoFillsThePreviewAndTheBackKeyHidesIt() {
		TakePhoto();
		Assert.Equal(("972x972", 1, 1, 1), (Sprite("Preview"), Count("Photo Taken"), Count("FOCUS_MODE_CONTINUOUS_PICTURE"), Count("FOCUS_MODE_FIXED")));
		Assert.Equal((true, -1080f), (manager.GetComponent<MbSelectionEffect>().enabled, manager.captureScreen.transform.position.x));
		Act("back");
		Assert.Equal((0f, 2), (manager.captureScreen.transform.position.x, Count("Camera View")));
	}

	[Fact]
	public void VideoRecordsWhileTouchedBelowTheTopAndPlaysBack() {
		Everyplay.supported = false;
		Act("Chair.SelectBrana", "StartTracking", "ToggleCaptureMode", "StartCapture");
		Assert.True(manager.GUICanvas.activeInHierarchy);
		Everyplay.supported = true;
		Act("StartCapture");
		Assert.Equal((true, true, false), (manager.isRecording, Everyplay.paused, manager.GUICanvas.activeInHierarchy));
		// Stays in Input.touches until an action replaces it; the touch action below moves it to
		// the centre.
		Input.touches = new[] { new Touch { position = new Vector2(540f, 1800f) } };
		Act("wait 1", "touch", "wait 2.25");
		Assert.InRange(manager.videoSlider.value, 0.4f, 0.5f);
		Act("release");
		Assert.True(Everyplay.paused && manager.recordingOverlay.activeInHierarchy);
		Act("touch", "wait 4");
		Assert.Equal((1, 1, false, true), (Count("Video Recorded"), Count("playing the last recording"), manager.isRecording, manager.GUICanvas.activeInHierarchy));
		Act("StartCapture", "back");
		Assert.Equal((false, 1), (manager.isRecording, Count("Video Recorded")));
	}

	[Fact]
	public void SharingThePhotoWithAndWithoutAFilter() {
		TakePhoto();
		Act("ShareImage", "ShareImage sepia");
		Assert.Equal((2, 1), (Count("Share the photo - Made with an AR camera with a 972x972 image"), Count("image sepia")));
		Assert.Equal((2, 1), (Count("Photo Shared"), Count("Photo Shared sepia")));
	}

	[Fact]
	public void SavingWritesAPngNamedByTheCounter() {
		TakePhoto();
		Act("SaveImage", "SaveImage");
		var png = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Pictures", "Teltevo1.png"));
		// Bytes 1 to 3 of a PNG file's signature spell PNG.
		Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(png, 1, 3));
		// Two saves leave the counter at 2; the first file is named Teltevo1.
		Assert.Equal((2, 2), (PlayerPrefs.GetInt("imageId", 0), Count("Photo saved to the library")));
	}

	[Fact]
	public void SharingTheApp() {
		Act("ShareApplication");
		Assert.Equal((1, 1), (Count("Invite People"), Count("Share the app - Loading...\nShare intent: Share the app - Try this AR camera app \nPreloader hidden")));
	}

	[Fact]
	public void FlashSwitchesTheTorchAndTheIconFollows() {
		Act("ToggleLight");
		Assert.Equal((1, "flash on"), (Count("setFlashMode(FLASH_MODE_TORCH)"), Sprite("FlashIcon")));
		Act("ToggleLight");
		Assert.Equal((1, "flash off"), (Count("setFlashMode(FLASH_MODE_OFF)"), Sprite("FlashIcon")));
	}

	[Fact]
	public void ToastShowsAfterItsDelayThenHides() {
		MbBehaviour.tooltipToast.ShowToast("Hello", 0.5f);
		// 0.4 s is short of the 0.5 s delay, so nothing is shown yet.
		Engine.Run(0.4f);
		Assert.Null(Toast);
		// About 0.6 s in, the delay has passed; the text stays for three seconds.
		Engine.Run(0.2f);
		Assert.Equal("Hello", Toast);
		// Three more seconds pass the three-second display, so the text is cleared to empty.
		Engine.Run(3f);
		Assert.Equal("", Toast);
	}
}

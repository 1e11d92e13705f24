/*
 * Runs the AR camera screen. It switches between two camera setups, each paired with a tracking
 * mode string and a BranaType. Once a brana has been picked, it starts instant tracking. It also
 * captures either a square screenshot or a touch-driven timed video. StartTracking clears the
 * placed objects and launches the Tracking coroutine, while StartCapture needs placed objects and
 * mapFound before it hands off to CaptureImage or CaptureVideo. Update runs each frame: it resets
 * the retry counter whenever trackingQuality is nonzero and drives the recording loop through
 * UpdateVideoRecording. The captured photo lives in capturePreview's sprite, which the share and
 * save methods read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using metaio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// SetNormalCameraActive selects Model3D and SetFaceCameraActive selects Face2D; this class never
/// assigns Both.
/// </summary>
[Serializable]
public enum BranaType
{
	Model3D,
	Face2D,
	Both
}

public enum CaptureMode
{
	CaptureImage,
	CaptureVideo
}

public class MbManager : MbBehaviour
{
	public MbBranaContainer selectedBrana;

	public MbBranaContainer lastSelectedBrana;

	public GameObject tracker;

	public GameObject trackerObject;

	public BranaType currentBranaMode;

	public float trackingQuality;

	public bool trackingStarted;

	public bool mapCreated;

	public bool mapFound;

	public int numberOfRuns;

	public bool libraryOpen = true;

	private WebCamDevice[] webCams;

	private AndroidJavaClass metaioAndroidClass;

	private AndroidJavaClass jc;

	private AndroidJavaObject jo;

	public bool isFaceCameraActive;

	public string currentTrackingMode;

	/// <summary>
	/// Counts Tracking runs since trackingQuality was last nonzero; Update zeroes it as soon as
	/// tracking reports any quality.
	/// </summary>
	private int trackingRetriesCounter;

	public CaptureMode captureMode;

	public Image capturePreview;

	public GameObject captureScreen;

	public bool isTakingPicture;

	public bool enablePhotoWatermark;

	/// <summary>
	/// Makes Escape in Update hide the capture screen only while it is shown, since every Show and
	/// Hide slides the panel by a full screen width.
	/// </summary>
	private bool isCaptureScreenVisible;

	public bool isRecording;

	private bool isPaused;

	public GameObject GUICanvas;

	private float recordTimer;

	/// <summary>
	/// Seconds of unpaused recording a clip may hold; the slider shows recordTimer divided by this,
	/// so 3.25 s reads 0.5.
	/// </summary>
	private float recordLength = 6.5f;

	public Slider videoSlider;

	public GameObject recordingOverlay;

	private int imageId;

	private void Awake()
	{
		manager = this;
	}

	private void Start()
	{
		StartMixpanel();
		SendToMixpanel("Camera View");
		// The first launch reads the default 0 and stores 1, and each later start adds one and
		// writes it out at once.
		numberOfRuns = PlayerPrefs.GetInt("NumberOfRuns", 0) + 1;
		PlayerPrefs.SetInt("NumberOfRuns", numberOfRuns);
		PlayerPrefs.Save();
		SendToMixpanel("Engagement", "NumberOfRuns", numberOfRuns);
		tracker = trackerObject;
		// Matches the mode SetNormalCameraActive sets, although no camera is started here.
		currentTrackingMode = "INSTANT_2D_GRAVITY_SLAM";
	}

	public void SwitchCamera()
	{
		if (isFaceCameraActive)
		{
			SetNormalCameraActive();
		}
		else
		{
			SetFaceCameraActive();
		}
		// Clearing lastSelectedBrana means StartTracking only shows the picker hint until the user
		// picks a brana for the new camera.
		removeCurrentBranas();
		lastSelectedBrana = null;
		selectedBrana = null;
		trackingStarted = false;
		mapFound = false;
		tooltipToast.ShowToast(languageManager.GetTextValue("ADD_BRANAS_FROM_PICKER"), 0f);
	}

	private void StartMixpanel()
	{
		Mixpanel.Token = "YOUR_MIXPANEL_TOKEN";
		Mixpanel.SuperProperties.Add("platform", Application.platform.ToString());
		Mixpanel.SuperProperties.Add("resolution", Screen.width + "x" + Screen.height);
	}

	/// <summary>
	/// Properties are added only for non-empty names, and an empty name1 skips the dictionary
	/// entirely, so SendToMixpanel("Engagement", "NumberOfRuns", 3) sends {NumberOfRuns: 3}.
	/// Passing the same name twice makes Dictionary.Add throw.
	/// </summary>
	public void SendToMixpanel(string eventName, string name1 = "", object val1 = null, string name2 = "", object val2 = null, string name3 = "", object val3 = null)
	{
		if (name1 != string.Empty)
		{
			var dictionary = new Dictionary<string, object>();
			if (name1 != string.Empty)
			{
				dictionary.Add(name1, val1);
			}
			if (name2 != string.Empty)
			{
				dictionary.Add(name2, val2);
			}
			if (name3 != string.Empty)
			{
				dictionary.Add(name3, val3);
			}
			Mixpanel.SendEvent(eventName, dictionary);
		}
		else
		{
			Mixpanel.SendEvent(eventName);
		}
	}

	private void SetFaceCameraActive()
	{
		var metaioCamera = new MetaioCamera();
		metaioCamera.resolution = new Vector2di(640, 480);
		metaioCamera.downsample = 1u;
		webCams = WebCamTexture.devices;
		// With two or more webcams the second device is used; a lone device falls back to index 0.
		if (webCams.Length > 1)
		{
			metaioCamera.index = 1;
		}
		else
		{
			metaioCamera.index = 0;
		}
		metaioCamera.flip = 2;
		metaioCamera.facing = MetaioCamera.Facing.BACK;
		MetaioSDKUnity.startCamera(metaioCamera);
		isFaceCameraActive = true;
		currentTrackingMode = "FACE";
		currentBranaMode = BranaType.Face2D;
	}

	private void SetNormalCameraActive()
	{
		var metaioCamera = new MetaioCamera();
		metaioCamera.resolution = new Vector2di(640, 480);
		metaioCamera.downsample = 1u;
		metaioCamera.index = 0;
		metaioCamera.flip = 0;
		metaioCamera.facing = MetaioCamera.Facing.FRONT;
		MetaioSDKUnity.startCamera(metaioCamera);
		isFaceCameraActive = false;
		currentTrackingMode = "INSTANT_2D_GRAVITY_SLAM";
		currentBranaMode = BranaType.Model3D;
	}

	public void StartTracking()
	{
		if (lastSelectedBrana == null)
		{
			tooltipToast.ShowToast(languageManager.GetTextValue("ADD_BRANAS_FROM_PICKER"), 0f);
		}
		else
		{
			// The tilt check applies only to the normal camera; the face camera places without it.
			if (!isFaceCameraActive)
			{
				// Phone tilt in degrees. Held upright (y = -1, z = 0) it reads 90, so placement is
				// refused. Lying flat it reads 0. Anything above 60 needs the user to aim lower.
				var tilt = Mathf.Atan2(-Input.acceleration.y, Mathf.Abs(Input.acceleration.z)) * Mathf.Rad2Deg;
				if (tilt > 60f)
				{
					tooltipToast.ShowToast(languageManager.GetTextValue("AIM_LOWER"), 0f);
					return;
				}
			}
			// Earlier branas are destroyed and mapCreated is reset so the new tracking session
			// starts with an empty scene.
			removeCurrentBranas();
			trackingStarted = true;
			mapCreated = false;
			StartCoroutine(Tracking());
		}
	}

	public void removeCurrentBranas()
	{
		// Every active BoxCollider in the scene counts as a brana, and its whole GameObject is
		// destroyed.
		foreach (var boxCollider in FindObjectsOfType<BoxCollider>())
		{
			Destroy(boxCollider.gameObject);
		}
	}

	private IEnumerator Tracking()
	{
		trackingRetriesCounter++;
		// With no tracking quality in between, the third call raises the counter to 3 and shows
		// the hint; tracking is still started.
		if (trackingRetriesCounter > 2)
		{
			tooltipToast.ShowToast(languageManager.GetTextValue("CHANGE_SURFACE"), 0f);
		}
		// Destroy is deferred to the end of the frame, so waiting here lets the removed objects go
		// before tracking restarts.
		yield return new WaitForEndOfFrame();
		MetaioSDKUnity.startInstantTracking(currentTrackingMode, string.Empty);
	}

	public void ToggleCaptureMode()
	{
		if (captureMode == CaptureMode.CaptureImage)
		{
			captureMode = CaptureMode.CaptureVideo;
		}
		else
		{
			captureMode = CaptureMode.CaptureImage;
		}
	}

	public void StartCapture()
	{
		if (captureMode == CaptureMode.CaptureImage)
		{
			// Photos need at least one placed BoxCollider object and a found map; the video branch
			// below applies the same test.
			if (FindObjectsOfType<BoxCollider>().Length == 0 || !mapFound)
			{
				tooltipToast.ShowToast(languageManager.GetTextValue("ADD_BRANAS_FOR_PHOTO"), 0f);
			}
			else
			{
				CaptureImage();
			}
		}
		else if (FindObjectsOfType<BoxCollider>().Length == 0 || !mapFound)
		{
			tooltipToast.ShowToast(languageManager.GetTextValue("ADD_BRANAS_FOR_VIDEO"), 0f);
		}
		else
		{
			CaptureVideo();
		}
	}

	public void CaptureImage()
	{
		if (!isTakingPicture)
		{
			// The coroutine is started by name so StopCoroutine can cancel it; a second tap
			// mid-capture restarts the sequence instead of running two.
			StartCoroutine("CapturingImage");
		}
		else
		{
			StopCoroutine("CapturingImage");
			StartCoroutine("CapturingImage");
		}
	}

	private IEnumerator CapturingImage()
	{
		isTakingPicture = true;
		selectionEffect.TempDisable();
		// On the normal camera this adds to roughly one second before the grab, with continuous
		// autofocus active for the last 0.9 s.
		yield return new WaitForSeconds(0.1f);
		if (!isFaceCameraActive)
		{
			SetAutoFocus(true);
			yield return new WaitForSeconds(0.9f);
		}
		// The flag stays true across two end-of-frame waits, so the frame ReadPixels copies was
		// rendered while it was set.
		enablePhotoWatermark = true;
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		// The previous shot's texture and sprite are released before the new ones replace them.
		if (capturePreview.sprite != null)
		{
			Destroy(capturePreview.sprite.texture);
			Destroy(capturePreview.sprite);
		}
		// On a 1080x1920 screen the side is min(972, 1036.8) = 972, read from x = 54 and y = 585,
		// measured from the bottom left.
		var minSquareSide = Mathf.Min(Screen.width * 0.9f, Screen.height * 0.6f * 0.9f);
		var captureImage = new Texture2D((int)minSquareSide, (int)minSquareSide, TextureFormat.RGB24, false);
		captureImage.anisoLevel = 0;
		captureImage.filterMode = FilterMode.Point;
		captureImage.ReadPixels(new Rect((Screen.width - captureImage.width) / 2, (int)(Screen.height * 0.305f), minSquareSide, minSquareSide), 0, 0);
		captureImage.Apply();
		var captureSprite = Sprite.Create(captureImage, new Rect(0f, 0f, captureImage.width, captureImage.height), Vector2.one * 0.5f);
		capturePreview.sprite = captureSprite;
		enablePhotoWatermark = false;
		isTakingPicture = false;
		SendToMixpanel("Photo Taken");
		ShowCaptureScreen();
		if (!isFaceCameraActive)
		{
			// Focus returns to fixed mode after the shot.
			SetAutoFocus(false);
		}
	}

	public void ShowCaptureScreen()
	{
		// Show and Hide move by the same width in opposite directions, so they have to alternate
		// to keep the panel on or off screen.
		iTween.MoveTo(captureScreen, captureScreen.transform.position - Vector3.right * Screen.width, 1f);
		isCaptureScreenVisible = true;
		SendToMixpanel("Share View");
	}

	public void HideCaptureScreen()
	{
		iTween.MoveTo(captureScreen, captureScreen.transform.position + Vector3.right * Screen.width, 1f);
		isCaptureScreenVisible = false;
		SendToMixpanel("Camera View");
	}

	public void CaptureVideo()
	{
		recordTimer = 0f;
		// Recording starts and is paused right away, so nothing is kept until the user touches the
		// screen; the isRecording guard stops a second start.
		if (Everyplay.IsRecordingSupported() && !isRecording)
		{
			GUICanvas.SetActive(false);
			Everyplay.StartRecording();
			isRecording = true;
			Everyplay.PauseRecording();
			isPaused = true;
		}
	}

	private void UpdateVideoRecording()
	{
		if (isRecording)
		{
			videoSlider.gameObject.SetActive(true);
			videoSlider.value = recordTimer / recordLength;
			Debug.Log(recordTimer);
			// Time accrues only while both the local flag and Everyplay report unpaused.
			if (!isPaused && !Everyplay.IsPaused())
			{
				recordTimer += Time.deltaTime;
			}
			// Touch y is measured from the bottom, so touches in the top tenth of the screen do
			// not resume; resuming waits 0.2 s and cancels any pending pause.
			if (Input.touchCount > 0 && isPaused && Input.touches[0].position.y < Screen.height * 0.9f)
			{
				recordingOverlay.SetActive(false);
				CancelInvoke("PauseRecording");
				Invoke("ResumeRecording", 0.2f);
			}
			// Everyplay pauses at once, but the overlay and isPaused change 0.2 s later in
			// PauseRecording, and only then can a touch resume.
			if (Input.touchCount == 0 && !isPaused)
			{
				Everyplay.PauseRecording();
				CancelInvoke("ResumeRecording");
				Invoke("PauseRecording", 0.2f);
			}
			// After 6.5 s of unpaused time the clip ends and plays back.
			if (recordTimer > recordLength)
			{
				PlayRecording();
			}
			// Escape discards the session without playback or an analytics event.
			if (Input.GetKey(KeyCode.Escape))
			{
				StopRecording();
			}
		}
		else
		{
			recordingOverlay.SetActive(false);
			videoSlider.gameObject.SetActive(false);
			videoSlider.value = 0f;
		}
	}

	private void Update()
	{
		if (Input.GetKey(KeyCode.Escape) && isCaptureScreenVisible)
		{
			HideCaptureScreen();
		}
		if (trackingQuality != 0f)
		{
			trackingRetriesCounter = 0;
		}
		UpdateVideoRecording();
	}

	private void ResumeRecording()
	{
		isPaused = false;
		Everyplay.ResumeRecording();
	}

	private void PauseRecording()
	{
		recordingOverlay.SetActive(true);
		isPaused = true;
	}

	public void StopRecording()
	{
		recordingOverlay.SetActive(false);
		Everyplay.StopRecording();
		GUICanvas.SetActive(true);
		videoSlider.gameObject.SetActive(false);
		recordTimer = 0f;
		isRecording = false;
	}

	public void PlayRecording()
	{
		SendToMixpanel("Video Recorded");
		recordingOverlay.SetActive(false);
		// The next Update sees isRecording false, then hides the slider and resets it to 0.
		recordTimer = recordLength;
		Everyplay.StopRecording();
		isRecording = false;
		GUICanvas.SetActive(true);
		Everyplay.PlayLastRecording();
	}

	public void ShareApplication()
	{
		SendToMixpanel("Invite People");
		AndroidNativeUtility.ShowPreloader(languageManager.GetTextValue("PROMOTE_APP"), languageManager.GetTextValue("LOADING"));
		AndroidSocialGate.StartShareIntent(languageManager.GetTextValue("PROMOTE_APP"), languageManager.GetTextValue("PROMOTE_APP_TEXT"), string.Empty);
		AndroidNativeUtility.HidePreloader();
	}

	public void ShareImage(string filter = "")
	{
		// An empty filter gives the plain event name and passes an empty string on; otherwise the
		// filter is added to the event name and passed to the share intent.
		if (filter == string.Empty)
		{
			SendToMixpanel("Photo Shared");
			AndroidNativeUtility.ShowPreloader(languageManager.GetTextValue("SHARE_IMAGE"), languageManager.GetTextValue("LOADING"));
			// This reads the last captured sprite's texture, so a capture has to have run first.
			AndroidSocialGate.StartShareIntent(languageManager.GetTextValue("SHARE_IMAGE"), languageManager.GetTextValue("SHARE_IMAGE_TEXT"), capturePreview.sprite.texture, string.Empty);
			AndroidNativeUtility.HidePreloader();
		}
		else
		{
			SendToMixpanel("Photo Shared " + filter);
			AndroidNativeUtility.ShowPreloader(languageManager.GetTextValue("SHARE_IMAGE"), languageManager.GetTextValue("LOADING"));
			AndroidSocialGate.StartShareIntent(languageManager.GetTextValue("SHARE_IMAGE"), languageManager.GetTextValue("SHARE_IMAGE_TEXT"), capturePreview.sprite.texture, filter);
			AndroidNativeUtility.HidePreloader();
		}
	}

	public void SaveImage()
	{
		// The stored counter gives each save a new file name and is advanced only after the save
		// coroutine has been started.
		imageId = PlayerPrefs.GetInt("imageId", 0);
		var bytes = capturePreview.sprite.texture.EncodeToPNG();
		StartCoroutine(ScreenshotManager.SaveExisting(bytes, "Teltevo" + imageId, true));
		AndroidToast.ShowToastNotification(languageManager.GetTextValue("IMAGE_SAVED_LIBRARY"));
		PlayerPrefs.SetInt("imageId", imageId + 1);
		PlayerPrefs.Save();
		SendToMixpanel("Photo Stored");
	}

	public bool SetAutoFocus(bool on)
	{
		// The current Android activity is fetched through JNI and passed to getCamera to reach the
		// native camera object.
		var activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		var camera = new AndroidJavaClass("com.metaio.sdk.jni.IMetaioSDKAndroid").CallStatic<AndroidJavaObject>("getCamera", activity);
		if (camera != null)
		{
			var parameters = camera.Call<AndroidJavaObject>("getParameters");
			if (on)
			{
				// True selects continuous picture focus and false selects fixed focus, and the
				// changed parameters take effect only through setParameters.
				parameters.Call("setFocusMode", parameters.GetStatic<string>("FOCUS_MODE_CONTINUOUS_PICTURE"));
			}
			else
			{
				parameters.Call("setFocusMode", parameters.GetStatic<string>("FOCUS_MODE_FIXED"));
			}
			camera.Call("setParameters", parameters);
			return true;
		}
		// No camera means nothing changes; the error is logged and false is returned.
		Debug.LogError("metaioSDK.enableAutoFocus: Camera not available");
		return false;
	}
}

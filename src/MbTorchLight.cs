/*
 * Switches the phone's torch through the camera the metaio Android SDK exposes: from the current
 * activity it gets that camera, sets its flash mode to off when isLightOn is true and to torch
 * otherwise, and flips isLightOn only after setParameters. With no camera, it logs an error and
 * the flag stays.
 */
using UnityEngine;

public class MbTorchLight : MbBehaviour {

	public bool isLightOn;

	void Awake() {

		torchlight = this;
	}

	/// <summary>
	/// The flash button: the torch on or off through the tracker's Android camera.
	/// </summary>
	public void ToggleLight() {

		var activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		var camera = new AndroidJavaClass("com.metaio.sdk.jni.IMetaioSDKAndroid").CallStatic<AndroidJavaObject>("getCamera", activity);
		if (camera == null) {
			Debug.LogError("MbTorchLight.ToggleLight: Camera not available");
			return;
		}
		var parameters = camera.Call<AndroidJavaObject>("getParameters");
		parameters.Call("setFlashMode", parameters.GetStatic<string>(isLightOn ? "FLASH_MODE_OFF" : "FLASH_MODE_TORCH"));
		camera.Call("setParameters", parameters);
		isLightOn = !isLightOn;
	}
}

// Stand-in for the metaio AR tracker SDK: prints the camera and tracking it starts, and a few frames
// later reports the map and its tracking to the scene's metaioCallback, as the tracker would.
using System;
using System.Collections;
using UnityEngine;

namespace metaio;

public struct Vector2di {
	public int x, y;

	public Vector2di(int x, int y) {
		this.x = x;
		this.y = y;
	}
}

public class MetaioCamera {
	public enum Facing { BACK, FRONT }
	public Vector2di resolution;
	public uint downsample;
	public int index, flip;
	public Facing facing;
}

public static class MetaioSDKUnity {
	// Set by the host: whether the camera sees a surface to map.
	public static bool surface = true;

	public static void startCamera(MetaioCamera camera) {
		Console.WriteLine($"metaio camera {camera.index} started ({camera.facing}, {camera.resolution.x}x{camera.resolution.y}, flip {camera.flip})");
	}

	public static void startInstantTracking(string mode, string path) {
		Console.WriteLine("metaio instant tracking " + mode);
		foreach (var callback in UnityEngine.Object.FindObjectsOfType<metaioCallback>()) {
			callback.StartCoroutine(callback.Report(surface));
		}
	}
}

public class metaioCallback : MonoBehaviour {

	protected virtual void onInstantTrackingEvent(bool success, string file) {
	}

	protected virtual void onTrackingEvent(float quality) {
	}

	internal IEnumerator Report(bool surface) {
		for (var i = 0; i < 3; i++) {
			yield return null;
		}
		onInstantTrackingEvent(surface, surface ? Application.persistentDataPath + "/instantMap.f3b" : string.Empty);
		yield return null;
		onTrackingEvent(surface ? 0.9f : 0f);
	}
}

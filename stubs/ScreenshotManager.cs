// Stand-in for the gallery-saving plug-in: writes the image into the picture library folder under the data folder.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public static class ScreenshotManager {

	public static IEnumerator SaveExisting(byte[] bytes, string name, bool isPng) {
		var folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Pictures")).FullName;
		var file = Path.Combine(folder, name + (isPng ? ".png" : ".jpg"));
		File.WriteAllBytes(file, bytes);
		Console.WriteLine("Saved " + file);
		yield break;
	}
}

// Stand-in for the Everyplay screen recorder: keeps the recording and paused state and prints each step.
using System;

public static class Everyplay {
	public static bool recording, paused, supported = true;

	/// <summary>
	/// Support is a settable field here, true by default, where Everyplay asks the device.
	/// </summary>
	public static bool IsRecordingSupported() => supported;
	public static bool IsPaused() => paused;

	public static void StartRecording() => Set(true, false, "started");
	public static void PauseRecording() => Set(recording, true, "paused");
	public static void ResumeRecording() => Set(recording, false, "resumed");
	public static void StopRecording() => Set(false, false, "stopped");

	public static void PlayLastRecording() {
		Console.WriteLine("Everyplay playing the last recording");
	}

	static void Set(bool recording, bool paused, string step) {
		if (recording != Everyplay.recording || paused != Everyplay.paused) {
			Console.WriteLine("Everyplay recording " + step);
		}
		Everyplay.recording = recording;
		Everyplay.paused = paused;
	}
}

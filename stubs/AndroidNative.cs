// Stand-in for the Android native plug-in (AndroidNativeUtility, AndroidSocialGate, AndroidToast):
// prints what the phone would show or share.
using System;
using UnityEngine;

public static class AndroidNativeUtility {
	public static void ShowPreloader(string title, string message) => Console.WriteLine($"Preloader: {title} - {message}");
	public static void HidePreloader() => Console.WriteLine("Preloader hidden");
}

public static class AndroidSocialGate {
	public static void StartShareIntent(string caption, string message, string subject) {
		Console.WriteLine($"Share intent: {caption} - {message} {subject}");
	}

	public static void StartShareIntent(string caption, string message, Texture2D image, string subject) {
		Console.WriteLine($"Share intent: {caption} - {message} with a {image.width}x{image.height} image {subject}");
	}
}

public static class AndroidToast {
	public static void ShowToastNotification(string text) => Console.WriteLine("Android toast: " + text);
}

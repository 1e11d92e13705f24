/*
 * Swaps the icon every frame to match the manager's capture mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class MbCaptureModeIcon : MbBehaviour {

	public Sprite imageSprite;
	public Sprite videoSprite;
	public bool invertFeedback;
	Image image;

	void Start() {
		image = GetComponent<Image>();
	}

	void Update() {

		if (!invertFeedback) {

			if (manager.captureMode == CaptureMode.CaptureImage) {
				image.sprite = imageSprite;
			} else {
				image.sprite = videoSprite;
			}
		} else {

			// When inverted, the image sprite shows only while capturing video, and the video
			// sprite shows otherwise.
			if (manager.captureMode == CaptureMode.CaptureVideo) {
				image.sprite = imageSprite;
			} else {
				image.sprite = videoSprite;
			}
		}
	}
}

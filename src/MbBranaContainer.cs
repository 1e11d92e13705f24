/*
 * A selectable brana button: Start sets its preview sprite and hides its frame, and SelectBrana
 * moves the shared highlight here, records the choice on the manager, and may ask the ray caster
 * to place it.
 */
using UnityEngine.UI;
using UnityEngine;

public class MbBranaContainer : MbBehaviour {

	public GameObject branaPrefab;
	public Sprite previewImage;
	public BranaType branaType;
	Image buttonImage, selectionFrame;
	/// <summary>
	/// Static, so lighting one container's frame first unlights the previous one.
	/// </summary>
	public static Image currentSelectionFrame;

	void Start() {

		buttonImage = transform.FindChild ("Image").GetComponent<Image> ();
		selectionFrame = transform.FindChild ("Selection").GetComponent<Image> ();
		selectionFrame.enabled = false;
		buttonImage.sprite = previewImage;
	}

	public void SelectBrana() {

		if (currentSelectionFrame != null) {
			currentSelectionFrame.enabled = false;
		}
		currentSelectionFrame = selectionFrame;
		currentSelectionFrame.enabled = true;

		// This check runs before lastSelectedBrana is overwritten below, so the hint shows when no
		// brana was chosen before or no map exists yet.
		if (manager.lastSelectedBrana == null || manager.mapCreated == false)
		{
			tooltipToast.ShowToast(languageManager.GetTextValue("TAP_TO_MAP"), 0f);
		}

		manager.selectedBrana = this;
		manager.lastSelectedBrana = this;

		if (manager.isFaceCameraActive) {

			manager.removeCurrentBranas();
		}

		// if tracking a brana and it is enabled create it
		if (manager.selectedBrana != null && manager.mapFound && manager.lastSelectedBrana.branaType == manager.currentBranaMode) {
			rayCaster.CreateBrana();
		}
	}

	public void HidePanel()
	{
		scrollPanelManager.MoveToBottom();
	}
}

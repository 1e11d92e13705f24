using metaio;

/// <summary>
/// Hands the tracker's results to the manager; places the picked brana once the map is found, as
/// MbBranaContainer.SelectBrana does.
/// </summary>
public class MbTrackingCallback : metaioCallback {

	protected override void onInstantTrackingEvent(bool success, string file) {

		MbBehaviour.manager.mapCreated = success;
	}

	protected override void onTrackingEvent(float quality) {

		var manager = MbBehaviour.manager;
		manager.trackingQuality = quality;
		manager.mapFound = quality > 0f;
		if (manager.selectedBrana != null && manager.mapFound && manager.lastSelectedBrana.branaType == manager.currentBranaMode) {
			MbBehaviour.rayCaster.CreateBrana();
		}
	}
}

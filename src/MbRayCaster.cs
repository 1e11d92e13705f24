using UnityEngine;

public class MbRayCaster : MbBehaviour {

	void Awake() {

		rayCaster = this;
	}

	/// <summary>
	/// Instant tracking puts the surface under the screen's centre at the tracker's origin.
	/// </summary>
	public void CreateBrana() {

		var brana = Instantiate(manager.selectedBrana.branaPrefab);
		brana.transform.parent = manager.tracker.transform;
		brana.transform.position = manager.tracker.transform.position;
	}
}

using System.Collections;
using UnityEngine;

public class MbSelectionEffect : MbBehaviour {

	void Awake() {

		selectionEffect = this;
	}

	// Off while the manager takes the picture.
	public void TempDisable() {

		StartCoroutine(Disabling());
	}

	IEnumerator Disabling() {

		enabled = false;
		while (manager.isTakingPicture) {
			yield return null;
		}
		enabled = true;
	}
}

/*
 * Shows a text in the Text on its own object after a delay and clears it three seconds later.
 * ShowToast stops every coroutine of this component first, so only the latest toast runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MbTooltipToast : MbBehaviour {

	Text toastText;

	void Awake() {

		tooltipToast = this;
		toastText = GetComponent<Text>();
	}

	// A new toast replaces the one showing.
	public void ShowToast(string text, float delay) {

		StopAllCoroutines();
		StartCoroutine(Showing(text, delay));
	}

	IEnumerator Showing(string text, float delay) {

		yield return new WaitForSeconds(delay);
		toastText.text = text;
		yield return new WaitForSeconds(3f);
		toastText.text = string.Empty;
	}
}

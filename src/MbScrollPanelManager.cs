/*
 * Slides its object to bottomPosition over one second; Awake stores it in the shared
 * scrollPanelManager reference.
 */
using UnityEngine;

public class MbScrollPanelManager : MbBehaviour {

	public Vector3 bottomPosition;

	void Awake() {

		scrollPanelManager = this;
	}

	public void MoveToBottom() {

		iTween.MoveTo(gameObject, bottomPosition, 1f);
	}
}

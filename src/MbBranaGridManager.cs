/*
 * Filters the child brana buttons by mode: Start collects them once, and Update re-filters only
 * when the manager's mode differs from the cached one.
 */
using UnityEngine;

public class MbBranaGridManager : MbBehaviour {
	
	// brana mode
	public BranaType currentBranaMode;
	
	// brana list
	public MbBranaContainer[] branaContainers;
	
	void Start() {
		
		branaContainers = gameObject.GetComponentsInChildren<MbBranaContainer>();
		UpdateList();
	}

	void Update() {
		
		if (currentBranaMode != manager.currentBranaMode ) {
			currentBranaMode = manager.currentBranaMode;
			UpdateList();
		}
	}
	
	// show ones for current mode, hide rest
	void UpdateList() {
		
		foreach (MbBranaContainer branaContainer in branaContainers) {
			
			// Containers of type Both stay visible in every mode.
			branaContainer.gameObject.SetActive(branaContainer.branaType == currentBranaMode || branaContainer.branaType == BranaType.Both);
		}
	}
}

/*
 * Mirrors the torch state every frame by switching between the on and off sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class MbFlashModeIcon : MbBehaviour {

	public Sprite flashOnSprite;
	public Sprite flashOffSprite;
	Image image;	

	void Start() {
		
		image = GetComponent<Image>();
	}
	
	void Update() {
		
		if (torchlight.isLightOn) {
			
			image.sprite = flashOnSprite;
		} else {
	
			image.sprite = flashOffSprite;
		}
	}
}

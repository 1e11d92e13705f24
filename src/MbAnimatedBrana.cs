/*
 * Scales the object from its texture size, then re-applies the Default layer and that texture
 * every frame.
 */
using UnityEngine;

public class MbAnimatedBrana : MbBehaviour {

	public Texture2D branaTexture;
	public static int defaultLayer;

	void Awake() {

		defaultLayer = LayerMask.NameToLayer("Default");
		// Integer division halves each dimension: a 301-pixel-wide texture gives an x scale of
		// 150.
		transform.localScale = new Vector3(branaTexture.width/2, branaTexture.height/2, transform.localScale.z);
	}

	void Update () {

		gameObject.layer = defaultLayer;
		renderer.material.mainTexture = branaTexture;
	}
}

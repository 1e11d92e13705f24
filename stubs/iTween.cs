// Stand-in for the iTween tweening library: MoveTo moves the object to the position over the time.
using System;
using UnityEngine;

public class iTween : MonoBehaviour {
	Vector3 from, to;
	float time, elapsed;

	public static void MoveTo(GameObject target, Vector3 position, float time) {
		Console.WriteLine($"{target.name} moves to {position}");
		var tween = target.AddComponent<iTween>();
		tween.from = target.transform.position;
		tween.to = position;
		tween.time = time;
	}

	void Update() {
		elapsed = Math.Min(elapsed + Time.deltaTime, time);
		transform.position = from + (to - from) * (elapsed / time);
		if (elapsed == time) {
			Destroy(this);
		}
	}
}

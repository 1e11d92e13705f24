// Stand-in for Unity's UI (UnityEngine.UI): Text and Image print what they show when it changes.
namespace UnityEngine.UI;

public class Text : Behaviour {
	string shown;

	public string text {
		get => shown;
		set => shown = Show(shown, value, value);
	}
}

public class Image : Behaviour {
	Sprite shown;
	bool on = true;

	public Sprite sprite {
		get => shown;
		set => shown = Show(shown, value, value?.name);
	}

	public override bool enabled {
		get => on;
		set => on = Show(on, value, value ? "on" : "off");
	}
}

public class Slider : Behaviour {
	public float value;
}

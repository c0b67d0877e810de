// A plain stand-in for Unity's UI components, written from this game's calls: each holds what is set.
namespace UnityEngine.UI {
	public class Slider : Behaviour {
		public float value;
	}

	public class Image : Behaviour {
		public Color color;
	}

	public class Text : Behaviour {
		public string text = "";
		public Color color;
	}
}

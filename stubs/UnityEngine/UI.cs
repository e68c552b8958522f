// Stand-in for the Unity engine's UI, which can't run here: a text and a toggle hold their state.
namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = string.Empty;
		public Font font;
	}

	public class Toggle : Behaviour {
		public bool isOn;
	}
}

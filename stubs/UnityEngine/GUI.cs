// Stand-in for the Unity engine, which can't run here: the immediate-mode GUI draws nothing; it keeps
// the labels of the buttons drawn in the last frame, and a button is clicked by its label.
using System.Collections.Generic;

namespace UnityEngine {
	public static class GUI {
		public static GUISkin skin;
		/// <summary>
		/// The label of the button that is clicked in the next frame.
		/// </summary>
		public static string click;
		public static List<string> buttons = new List<string>();

		public static bool Button(Rect position, string text) {
			return Button(position, new GUIContent(text));
		}

		public static bool Button(Rect position, GUIContent content) {
			buttons.Add(content.text);
			return content.text != null && content.text == click;
		}

		public static void Box(Rect position, string text) {
		}

		public static bool Toggle(Rect position, bool value, GUIContent content) {
			return value;
		}

		public static void Label(Rect position, string text) {
		}

		public static void Label(Rect position, GUIContent content) {
		}
	}

	public class GUISkin {
		public Font font;
		public GUIStyle button = new GUIStyle();
		public GUIStyle box = new GUIStyle();
		public GUIStyle toggle = new GUIStyle();
		public GUIStyle label = new GUIStyle();
	}

	public class GUIStyle {
		public int fontSize;
		public Font font;

		/// <summary>
		/// An estimate: each character is 0.6 of the font size wide, a line 1.3 of it high.
		/// </summary>
		public Vector2 CalcSize(GUIContent content) {
			int size = fontSize > 0 ? fontSize : 13;
			return new Vector2(content.text.Length * size * 0.6f, size * 1.3f);
		}
	}

	public class GUIContent {
		public string text;

		public GUIContent(string text) {
			this.text = text;
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float bottom { get { return y + height; } }
	}

	public static class Screen {
		public static int width = 480;
		public static int height = 800;
	}
}

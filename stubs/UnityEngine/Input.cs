// Stand-in for the Unity engine, which can't run here: keyboard and touch input, fed by the program
// that plays the engine's part and kept for one frame.
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		UpArrow,
		DownArrow,
		LeftArrow,
		RightArrow,
		C,
		I,
		K,
		N,
		R,
		F4,
		F5
	}

	public enum TouchPhase {
		Began,
		Moved,
		Ended
	}

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
		public int tapCount;
	}

	public static class Input {
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static List<Touch> touches = new List<Touch>();

		/// <summary>
		/// True only in the frame in which the key was pressed.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) {
			return pressed.Contains(key);
		}

		public static int touchCount { get { return touches.Count; } }

		public static Touch GetTouch(int index) {
			return touches[index];
		}

		/// <summary>
		/// The key is down in the next frame.
		/// </summary>
		public static void Press(KeyCode key) {
			pressed.Add(key);
		}

		/// <summary>
		/// The finger is on the screen in the next frame.
		/// </summary>
		public static void AddTouch(Touch touch) {
			touches.Add(touch);
		}

		internal static void EndFrame() {
			pressed.Clear();
			touches.Clear();
		}
	}
}

// Stand-in for the Unity engine, which can't run here: renderers, text meshes and audio hold what the
// game sets on them; nothing is drawn and no sound device plays.
using System.Collections.Generic;

namespace UnityEngine {
	public class Font : Object {
	}

	public class AudioClip : Object {
	}

	public class Material {
		public Color color;
	}

	public class Renderer : Component {
		public Material material = new Material();

		/// <summary>
		/// Each copy has a material of its own.
		/// </summary>
		internal override Component Copy(GameObject owner) {
			Renderer copy = (Renderer)base.Copy(owner);
			copy.material = new Material { color = material.color };
			return copy;
		}
	}

	public class TextMesh : Component {
		public string text = string.Empty;
		public Color color = new Color(1f, 1f, 1f);
		public float characterSize = 1f;
		public Font font;
	}

	public class Canvas : Behaviour {
	}

	/// <summary>
	/// Plays nothing: it remembers the clips that played, in played, for the program to show.
	/// </summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		public bool isPlaying { get; private set; }
		public List<string> played = new List<string>();

		public void Play() {
			isPlaying = true;
			played.Add(clip.name);
		}

		public void Stop() {
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip oneShot) {
			played.Add(oneShot.name);
		}
	}
}

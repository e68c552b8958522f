using UnityEngine;

/// <summary>
/// Follows the first touch from Began to Ended and raises Swipe once with its main direction when it
/// moved further than minDistance pixels. A tap raises nothing. Screen y grows upward.
/// </summary>
public class SwipeFourWay : MonoBehaviour {
	public enum SwipeDirection {
		Up,
		Down,
		Left,
		Right
	}

	public static event System.Action<SwipeDirection> Swipe;
	public float minDistance = 50f;
	private Vector2 startPosition;
	private bool tracking = false;

	void Update() {
		if (Input.touchCount == 0)
			return;
		Touch touch = Input.GetTouch(0);
		if (touch.phase == TouchPhase.Began) {
			startPosition = touch.position;
			tracking = true;
		} else if (touch.phase == TouchPhase.Ended && tracking) {
			tracking = false;
			float dx = touch.position.x - startPosition.x;
			float dy = touch.position.y - startPosition.y;
			if (Swipe == null || (Mathf.Abs(dx) < minDistance && Mathf.Abs(dy) < minDistance))
				return;
			if (Mathf.Abs(dx) > Mathf.Abs(dy))
				Swipe(dx > 0 ? SwipeDirection.Right : SwipeDirection.Left);
			else
				Swipe(dy > 0 ? SwipeDirection.Up : SwipeDirection.Down);
		}
	}
}

using UnityEngine;

public class LastShotPanel : MonoBehaviour {

	private Animator anim;
	public TargetTimeout target;

	void Start () {
		anim = GetComponent<Animator>();
		// Hidden at start; show plays the animation once something reactivates the object.
		gameObject.SetActive(false);
	}

	public void show () {
		// play the show last shot progress
		anim.Play("retryShotProgress");
	}

	// called from animation
	public void activeFalse() {
		// Runs before the panel hides itself, because the animation event fires only while the
		// object is active.
		target.onLastShotEnd();
		gameObject.SetActive(false);
	}
}

/*
 * Shakes the net on the first contact of each kick, and ballScript.reset clears the static flag.
 */
using UnityEngine;

public class netScript : MonoBehaviour {

	Animator anim;
	public static bool firstHit = true;
	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator> ();
	}

	void OnCollisionEnter(){
		if (firstHit) {
			anim.Play ("shake");
			firstHit = false;
		}
	}
}

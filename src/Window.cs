/*
 * Plays show and hide animations on a panel.
 */
using UnityEngine;

public class Window : MonoBehaviour {

	Animator anim;
	// Use this for initialization
	void Awake () {
		anim = GetComponent<Animator> ();
	}
	
	public void show(){
		anim.Play ("windowShow");
	}

	public void hide(){
		anim.Play ("windowHide");
	}

	/// <summary>
	/// Deactivates the object, so a later show needs the object active again.
	/// </summary>
	public void onAnimEnd(){
		gameObject.SetActive (false);
	}
}

/*
 * Drives one shared toast through static fields that Awake fills. The static calls need an
 * instance to have woken first, and the second child is the loading indicator.
 */
using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour {

	static Animator anim;
	public static Text toastTxt;
	public static GameObject loading;

	// Use this for initialization
	void Awake () {
		anim = GetComponent<Animator> ();
		toastTxt = GetComponentInChildren<Text> ();
		loading = transform.GetChild (1).gameObject;
	}

	public static void show(string s){
		// Showing a message also hides the loading indicator.
		loading.SetActive (false);
		toastTxt.text = s;
		anim.Play ("toastShow");
	}

	public static void showLoading(){
		loading.SetActive (true);
	}
}

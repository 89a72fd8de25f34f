/*
 * Shows an elapsed-seconds value through its Animator. Values of 100 or more display as "+99".
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeTxtScript : MonoBehaviour {

	Animator anim;
	Text txt;

	void Awake(){
		anim = GetComponent<Animator> ();
		txt = GetComponent<Text> ();
	}

	public void show(int i){
		if (i < 100)
			txt.text = i.ToString ();
		else
			txt.text = "+99";
		anim.Play ("timeTxtShow");
	}

}

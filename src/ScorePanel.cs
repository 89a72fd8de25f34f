using UnityEngine;

public class ScorePanel : MonoBehaviour {

	Animator anim;
	// Use this for initialization
	void Awake () {
		anim = GetComponent<Animator> ();
	}

	public void animIn(){
		anim.Play ("scorePanelIn");
	}

	public void animOut(){
		anim.Play ("scorePanelOut");
	}

	// called at the end of the scorePanelOut clip
	public void onAnimEnd(){
		gameObject.SetActive (false);
	}
}

using UnityEngine;
using UnityEngine.UI;

public class HitsTxtScript : MonoBehaviour {

	Animator anim;
	Text txt;

	void Awake(){
		anim = GetComponent<Animator> ();
		txt = GetComponent<Text> ();
	}

	public void show(int i){
		txt.text = i.ToString ();
		anim.Play ("hitsTxtShow");
	}

}

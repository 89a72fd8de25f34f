using UnityEngine;

public class CrossbarMenuScript : MonoBehaviour {

	public MainOnlineScript mainOnline;

	// Use this for initialization
	void Start () {
		// Loads the crossbar scores as soon as this menu starts.
		mainOnline.showCrossbarScores ();
	}


}

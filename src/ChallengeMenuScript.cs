using UnityEngine;

public class ChallengeMenuScript : MonoBehaviour {

	public MainOnlineScript mainOnline;

	// Use this for initialization
	void Start () {
		// Fills the challenge list as soon as this menu starts.
		mainOnline.showChallenges ();
	}


}

using UnityEngine;

public class TimeoutMenuScript : MonoBehaviour {

	public MainOnlineScript mainOnline;

	// Use this for initialization
	void Start () {
		// Loads the timeout-mode scores as soon as this menu starts.
		mainOnline.showTimeoutScores ();
	}
	
}

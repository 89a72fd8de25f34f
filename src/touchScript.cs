/*
 * Moves a trail to the cursor, 5 units from the main camera, and can erase it.
 */
using UnityEngine;

public class touchScript : MonoBehaviour {

	public void clearTrail(){
		GetComponent<TrailRenderer> ().Clear ();
	}

	public void followTouch(){
		transform.position = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 5));
		
	}
}

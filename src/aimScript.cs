/*
 * Lets the player drag an aim marker on a top-down view. A press that is not over UI starts
 * selecting, and while the cursor is over this collider the marker follows it at a fixed height
 * and the eagle camera pans toward it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class aimScript : MonoBehaviour {

	public Transform aimIndicator;
	public GameObject eagleCam;
	public ballPlayerContainer container;
	private Camera cam;
	private eagleCameraScript camScript;
	private bool selecting;
	// Use this for initialization
	void Start () {
	
		cam = eagleCam.GetComponent<Camera> ();
		camScript = eagleCam.GetComponent<eagleCameraScript> ();
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Input.GetMouseButtonDown (0) && !EventSystem.current.IsPointerOverGameObject ()) {
				selecting = true;
		}


		if(Input.GetMouseButtonUp(0)){
			selecting = false;
		}
	}

	void followPos(Vector3 pos){
		aimIndicator.position = new Vector3 (pos.x, 0.15f, pos.z);
		camScript.setNextPos (aimIndicator.position);
	}

	public void setAim(){
		// Moves the ball container to the marker's position.
		container.setPosition (aimIndicator.position);
	}

	void OnMouseOver(){
		if (selecting) {
			followPos( cam.ScreenToWorldPoint (Input.mousePosition));
		}
	}
		
}

/*
 * Eases a top-down camera toward a clamped target position.
 */
using UnityEngine;

public class eagleCameraScript : MonoBehaviour {

	private Vector3 nextPos;
	public float speed = 0.1f;
	float horzRight;
	float horzLeft;
	// Use this for initialization
	void Start () {
		nextPos = transform.position;

		// For example, at 16:9 horzRight is 17.78 and horzLeft is 32.22 (50 minus 17.78), which
		// clamps z to about 17.70..32.22, centred on 25.
		horzRight = 10f * Screen.width / Screen.height;
		horzLeft = horzRight + (50-horzRight*2);
		horzRight -= 0.08f;
	}
	
	// Update is called once per frame
	void Update () {


		if (Input.GetMouseButtonUp (0)) {
			// After release the camera catches up at five times drag speed.
			speed = 0.5f;
		}
		transform.position = Vector3.MoveTowards(transform.position, nextPos, speed );
	}

	public void setNextPos(Vector3 p){
		speed = 0.1f;
		
		if (p.x < -22.5f)
			p.x = -22.5f;
		if (p.x > 22.5f)
			p.x = 22.5f;
		
		if (p.z < horzRight)
			p.z = horzRight;
		
		if (p.z > horzLeft)
			p.z = horzLeft;
		
		// The camera height is fixed at 20.
		p.y = 20;
		nextPos = p;
	}
}

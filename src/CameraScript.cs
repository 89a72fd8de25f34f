/*
 * Moves the camera behind the ball while following is on, and restores its starting local pose on
 * reset. Update copies the ball position into a target point, with height capped at 3, until the
 * ball reaches z 49.7. From then on the target stays frozen until reset.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour {
	
	public Transform ball;
	public Transform goal;

	private bool followBall;
	private Vector3 resetPos;
	private Vector3 toFollow;
	private bool toFollowBool;
	private Quaternion resetRot;
	
	// Use this for initialization
	void Start () {
		followBall=false;
		toFollowBool=true;
		resetPos=transform.localPosition;
		resetRot=transform.localRotation;
		toFollow=ball.position;
	}
	
	// Update is called once per frame
	void Update () {

		if(ball.position.z < 49.7f && toFollowBool){
			toFollow = new Vector3(ball.position.x,ball.position.y > 3 ? 3:ball.position.y,ball.position.z);
		}else{
			toFollowBool=false;
		}
		
		if(followBall){
			// Eases toward a point 6 units behind the target on z, closing about 0.8×deltaTime of
			// the gap each frame.
			transform.position = Vector3.Lerp(transform.position,new Vector3(toFollow.x, toFollow.y ,toFollow.z-6), 0.8f*Time.deltaTime);
			Quaternion targetRotation = Quaternion.LookRotation(toFollow - transform.position);
			transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 5.0f);
		}

	}

	public void setFollow(bool b){
		followBall=b;
		toFollow=ball.position;
	}

	public bool getFollow(){
		return followBall;
	}

	public void reset(){
		followBall=false;
		toFollowBool=true;
		transform.localPosition = resetPos;
		transform.localRotation =resetRot;
	}
}

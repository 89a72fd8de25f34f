/*
 * Turns a swipe into a curved kick. A press on the "bTouch" collider starts recording screen
 * points, and on release prepare reads the swipe's bow as curve strength and side. The player
 * animation plays, then shoot launches the ball toward an offset aim point while FixedUpdate
 * pushes it sideways back toward the target. The shot is reported to whichever mode script is set,
 * and reset rearms everything. getShotData and remoteShot carry the same curve data between
 * players.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Globalization;

public class ballScript : MonoBehaviour {

	private Vector3 targetPoint;
	private Vector3 ballpos;
	private bool shooting;
	/// <summary>
	/// curveLimit, curveMultiplier and power are static and are overwritten by playerScript.Start.
	/// </summary>
	public static float curveLimit = 1f;
	private Vector3 curveDirection;
	private float curveForce;

	public static float curveMultiplier = 1f;
	public static int power = 1500;

	Rigidbody rb;
	public CameraScript camScript;
	public Transform goal;
	private Vector3 curveTarget;
	public Target target;
	public TargetTimeout targetTimeout;
	public TheCrossBar crossbar;
	public TargetDC targetDC;
	public TargetMultiplayer targetMulti;
	private bool playable;
	private float distanceToGoal;
	private float distanceToGoalStart;
	public static float playerAnimDuration;
	public GameObject sBall;
	public touchScript trail;
	private bool dragging;
	public SFX sfx;

	private List<Vector2> points2D = new List<Vector2>();

	/// <summary>
	/// Restricts the aim raycast to layer 8.
	/// </summary>
	private int layerMask = 1<<8;

	// Use this for initialization
	void Start () {
		if (targetMulti == null) {
			// In multiplayer, play is only enabled through setPlayable.
			playable = true;
		}
		dragging = false;
		ballpos = transform.position;
		distanceToGoalStart = Vector3.Distance (ballpos, goal.position);
		shooting = false; 
		rb = GetComponent<Rigidbody> ();
	}

	void Update () {
		if (playable) {
			
			if (dragging) {
				trail.followTouch ();
			}

			if (Input.GetMouseButtonDown (0) && !dragging) {
				clearPoints ();
				trail.clearTrail ();
				RaycastHit hit;
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast (ray, out hit, 40) && hit.collider.CompareTag("bTouch")){
						dragging = true;
				}
			}
			
			
			if(Input.GetMouseButton(0) && dragging){
				AddPoint();

			}
			
			if(Input.GetMouseButtonUp(0) && dragging) {
				StartCoroutine(prepare());
				dragging = false;
			}
			
		}
	}

	void FixedUpdate(){
		distanceToGoal = Vector3.Distance (transform.position, goal.position);
		// The curve force is applied only during a kick and stops inside one unit of the goal.
		if(shooting && distanceToGoal > 1f)
		{
			// Force fades as the ball nears the goal. For example, halfway there, lerpValue is
			// 0.5.
			float lerpValue = distanceToGoal / distanceToGoalStart;
			rb.AddForce(30f* curveDirection * curveForce * lerpValue * curveMultiplier);
		}
	}

	void AddPoint ()
	{
		// Samples are scaled by 0.02, so 0.5 in prepare equals 25 pixels.
		points2D.Add (Input.mousePosition * 0.02f);
		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// The last hit on a "detec" collider becomes the aim point, and misses keep the previous
		// one.
		if (Physics.Raycast (ray, out hit, 200, layerMask) && hit.collider.CompareTag("detec")){
			targetPoint = hit.point;
		}
	}

	IEnumerator prepare(){
		// A kick needs more than two samples and an end at least 25 pixels above the start, and
		// otherwise only the trail is cleared.
		if (points2D.Count > 2) {
						
						if (points2D [0].y + 0.5f <= points2D [points2D.Count - 1].y) {
						
								playable = false;
						
								Vector2 halfWay = Vector2.Lerp (points2D [0], points2D [points2D.Count - 1], 0.5f);
								// Uses the sample whose height is closest to the midpoint of the
								// stroke as its bow.
								Vector2 middlePoint = points2D [0];
						
								for (int i = 0; i < points2D.Count; i++) {
										if (Mathf.Abs (halfWay.y - points2D [i].y) < Mathf.Abs (halfWay.y - middlePoint.y))
												middlePoint = points2D [i];
								}
								// For example, a stroke from (10,5) to (10,15) has a halfway point
								// of (10,10). A sample at (8,10) gives 2, then 1 after halving,
								// capped at curveLimit, and with curveDirection = right the aim is
								// moved 8 units left.
								float angle = Vector2.Distance (middlePoint, halfWay);
						
								angle /= 2f;
						
								angle = (angle < curveLimit) ? angle : curveLimit;
						
								curveDirection = (halfWay.x - middlePoint.x > 0) ? transform.right : transform.right * -1;
								curveForce = angle;
						
								curveTarget = targetPoint - angle * curveDirection * 8;
						
						
								playerScript.move ();
						
								// Waits for the kick animation before launching the ball.
								yield return new WaitForSeconds (playerAnimDuration);
						
								shoot ();
						}
				}
		
		
		trail.clearTrail ();
	}

	public void shoot(){
				transform.LookAt (curveTarget);
				// Forward force with a slight upward tilt, scaled by the power set in
				// playerScript.
				rb.AddRelativeForce ((Vector3.forward + new Vector3 (0f, 0.1f, 0f)) * power);			
				shooting = true;
				camScript.setFollow (true);
				// Only the first non-null mode in this order is notified.
				if (target != null)
					target.onBallShot ();
				else if (targetTimeout != null)
					targetTimeout.onBallShot ();
				else if (crossbar != null)
					crossbar.onBallShot ();
				else if (targetDC != null)
					targetDC.onBallShot ();
				else if (targetMulti != null)
					targetMulti.onBallShot ();

				sfx.playKick ();
		
	}

	public void clearPoints(){
		points2D.Clear();
	}

	public void reset(){
		// Rearms the net's shake for the next kick.
		netScript.firstHit = true;
		playerScript.reset ();
		points2D.Clear ();
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		// Returns to the container's origin and recomputes the start distance that FixedUpdate
		// divides by.
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		ballpos = transform.position;
		distanceToGoalStart = Vector3.Distance (ballpos, goal.position);
		camScript.reset ();
		sBall.SetActive (true);
		if (targetMulti == null) {
			playable = true;
		}
		shooting = false;
		
	}
	void OnCollisionEnter(Collision col){
		// Any contact ends the curve force.
		shooting = false;
		if (col.gameObject.CompareTag ("net")) {
			// The net cuts speed and spin to two thirds.
			rb.velocity = rb.velocity * 2 / 3;
			rb.angularVelocity = rb.angularVelocity * 2 / 3;
		}
	}

	public void setPlayable(bool b){
		playable = b;
	}

	//multiplayer
	public string getShotData(){
		// The format is "(x,y,z)*force*(x,y,z)" with round-trip invariant-culture numbers, which
		// remoteShot parses back.
		return string.Format (CultureInfo.InvariantCulture, "({0:R},{1:R},{2:R})*{3:R}*({4:R},{5:R},{6:R})", curveTarget.x, curveTarget.y, curveTarget.z, curveForce, curveDirection.x, curveDirection.y, curveDirection.z);
	}
				
	//get performed shot from remote player
	public void remoteShot(string data){
				// This expects the exact format from getShotData and strips the brackets before
				// each comma split.
				string[] parts = data.Split ('*');
				
				string[] sTarget = parts [0].Substring (1, parts [0].Length - 2).Split (',');
				curveTarget = new Vector3 (float.Parse (sTarget [0], CultureInfo.InvariantCulture), float.Parse (sTarget [1], CultureInfo.InvariantCulture), float.Parse (sTarget [2], CultureInfo.InvariantCulture));
				
				curveForce = float.Parse (parts [1], CultureInfo.InvariantCulture);
				
				string[] sDirection = parts [2].Substring (1, parts [2].Length - 2).Split (',');
				curveDirection = new Vector3 (float.Parse (sDirection [0], CultureInfo.InvariantCulture), float.Parse (sDirection [1], CultureInfo.InvariantCulture), float.Parse (sDirection [2], CultureInfo.InvariantCulture));
				StartCoroutine (performRemoteShot ());
		}

		private IEnumerator performRemoteShot(){
				playerScript.move ();
				yield return new WaitForSeconds (playerAnimDuration);
				shoot ();
		}

}

using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// The multiplayer match's target: "multiParams" places ball, target and wall; each shot's score adds to the
/// shooter's total, and MultiplayerManager runs the turns.
/// </summary>
public class TargetMultiplayer : MonoBehaviour {

	private Renderer rend;
	private Vector2 offsetZero = new Vector2 (-2.5f, -0.5f);
	private Vector2 offsetAdapter = new Vector2 (0.6f, 0.2f);
	private Vector3 targetPos;

	public MultiplayerManager manager;
	public bool ImShooting;
	public GameObject turnIndicator;
	public GameObject oppTurnIndicator;
	public GameObject countdownWarning;
	public ballScript ball;
	public ballPlayerContainer ballContainer;
	public ManqsScript manq;
	public Image myAvatar;
	public Image oppAvatar;
	public Transform hitPoint;
	public ScoreShot scoreShot;
	public ScorePanel scorePanel;
	public Text myScoreTxt;
	public Text oppScoreTxt;
	public Text resultTxt;
	public float LastShotScore;
	public int shotsLeft = 4;
	private float myScore;
	private float oppScore;

	// Use this for initialization
	void Start () {
		rend = GetComponent<Renderer>();
		//x,y,z|x,y,z|manqNb
		string[] parts = PlayerPrefs.GetString ("multiParams").Split ('|');
		ballContainer.setPosition (toVector (parts [0]));
		setTargetPos (toVector (parts [1]));
		manq.setManq (int.Parse (parts [2]));
		manager.OnMatchStart ();
	}

	private Vector3 toVector(string s){
		string[] v = s.Split (',');
		return new Vector3 (float.Parse (v [0]), float.Parse (v [1]), float.Parse (v [2]));
	}

	public void setTargetPos(Vector3 p){
		Vector3 localPos = transform.InverseTransformPoint(p);
		Vector2 mtxEndOffset = new Vector2(localPos.x * offsetAdapter.x, localPos.z * offsetAdapter.y) + offsetZero;
		rend.material.mainTextureOffset = mtxEndOffset;
		targetPos = p;
	}

	public void OnBallHit(Vector3 hitPos){
		hitPoint.position = new Vector3 (hitPos.x, hitPos.y, 49.89f);
		playerScript.reset ();
		LastShotScore = Target.shotScore (Vector3.Distance (hitPos, targetPos));
		if (ImShooting) {
			myScore = Mathf.RoundToInt ((myScore + LastShotScore)*10)/10f;
			myScoreTxt.text = myScore.ToString ();
		} else {
			oppScore = Mathf.RoundToInt ((oppScore + LastShotScore)*10)/10f;
			oppScoreTxt.text = oppScore.ToString ();
		}

		scoreShot.gameObject.SetActive (true);
		scoreShot.show (LastShotScore);
	}

	void OnCollisionEnter(Collision col){
		if (col.gameObject.CompareTag ("b"))
			OnBallHit (col.contacts [0].point);
	}

	public void onBallShot(){
		LastShotScore = 0;
		if (ImShooting) {
			manager.onMyShot ();
			countdownWarning.SetActive (false);
		}
		StartCoroutine (afterShot ());
	}

	IEnumerator afterShot(){
		yield return new WaitForSeconds (2f);
		if (ImShooting)
			manager.onShot ();
		ball.reset ();
		hitPoint.position = Vector3.up * -10f;
		manager.onShotEnd ();
	}

	public void showScorePanel(){
		showResult (myScore > oppScore ? "YOU WIN!" : myScore < oppScore ? "YOU LOSE" : "DRAW");
		manager.onGameEnd (myScore, oppScore);
	}

	// the connection was lost: the match is lost
	public void forfeit(){
		showResult ("YOU LOSE");
	}

	// the opponent left: the match is won
	public void oppForfeit(){
		showResult ("YOU WIN!");
		manager.onGameEnd (myScore, 0);
	}

	private void showResult(string result){
		StopAllCoroutines ();
		manager.StopAllCoroutines ();
		ball.setPlayable (false);
		countdownWarning.SetActive (false);
		myScoreTxt.text = myScore.ToString ();
		oppScoreTxt.text = oppScore.ToString ();
		resultTxt.text = result;
		scorePanel.gameObject.SetActive (true);
		scorePanel.animIn ();
	}
}

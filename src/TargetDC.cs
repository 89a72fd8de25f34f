using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// The daily challenge's target: the day's params placed, one shot per try, "tryAgainLeft" tries; the day's best
/// score is kept in "DCScore" and sent when it improves.
/// </summary>
public class TargetDC : MonoBehaviour {

	private Renderer rend;
	private Vector2 offsetZero = new Vector2 (-2.5f, -0.5f);
	private Vector2 offsetAdapter = new Vector2 (0.6f, 0.2f);
	private Vector3 targetPos;

	public ScorePanel scorePanel;
	public GameObject starsParticles;
	public ballScript ball;
	public Transform hitPoint;
	public Text highscore;
	public Text txtscoref;
	public Text triesTxt;
	public GameObject tryAgainBtn;
	public ScoreShot scoreShot;
	public CoinsPanel coinsPanel;
	public ChallengeOnlineScript challengeOnline;
	private float score;

	// Use this for initialization
	void Start () {
		rend = GetComponent<Renderer>();
		// a new day's first game starts the day's best score over
		if (!PlayerPrefs.GetString ("lastDCGame").Equals (PlayerPrefs.GetString ("currentDCRewardDate")))
			PlayerPrefs.SetFloat ("DCScore", 0f);
		challengeOnline.setDCParams (PlayerPrefs.GetString ("currentDCparams"));
		triesTxt.text = PlayerPrefs.GetInt ("tryAgainLeft").ToString ();
		coinsPanel.updateCoinsTxt ();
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
		score = Target.shotScore (Vector3.Distance (hitPos, targetPos));

		scoreShot.gameObject.SetActive (true);
		scoreShot.show (score);
	}

	void OnCollisionEnter(Collision col){
		if (col.gameObject.CompareTag ("b"))
			OnBallHit (col.contacts [0].point);
	}

	public void onBallShot(){
		score = 0;
		PlayerPrefs.SetInt ("tryAgainLeft", PlayerPrefs.GetInt ("tryAgainLeft") - 1);
		PlayerPrefs.SetString ("lastDCGame", PlayerPrefs.GetString ("currentDCRewardDate"));
		StartCoroutine (showScore ());
	}

	IEnumerator showScore(){
		yield return new WaitForSeconds (2f);
		int left = PlayerPrefs.GetInt ("tryAgainLeft");
		txtscoref.text = score.ToString ();
		triesTxt.text = left.ToString ();
		tryAgainBtn.SetActive (left > 0);
		scorePanel.gameObject.SetActive (true);
		scorePanel.animIn ();
		if (score > PlayerPrefs.GetFloat ("DCScore")) {
			highscore.text = "WOHOO!\nNEW BEST TODAY";
			PlayerPrefs.SetFloat ("DCScore", score);
			starsParticles.SetActive (true);
			challengeOnline.setDCscore (score);
		} else {
			highscore.text = "BEST TODAY:  " + PlayerPrefs.GetFloat ("DCScore");
		}
	}

	public void onTryAgain(){
		if (PlayerPrefs.GetInt ("tryAgainLeft") <= 0)
			return;
		starsParticles.SetActive (false);
		scorePanel.animOut ();
		ball.reset ();
		hitPoint.position = Vector3.up * -10f;
	}
}

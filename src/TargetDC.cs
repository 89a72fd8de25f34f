using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// The daily challenge's target: the day's params placed, one shot per try, "tryAgainLeft" tries; the day's best
/// score is kept in "DCScore" and sent when it improves.
/// </summary>
public class TargetDC : Target {

	public Text triesTxt;
	public GameObject tryAgainBtn;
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

	public override void OnBallHit(Vector3 hitPos){
		score = scoreHit (hitPos);
	}

	public override void onBallShot(){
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

	public override void onTryAgain(){
		if (PlayerPrefs.GetInt ("tryAgainLeft") <= 0)
			return;
		starsParticles.SetActive (false);
		scorePanel.animOut ();
		ball.reset ();
		hitPoint.position = Vector3.up * -10f;
	}
}

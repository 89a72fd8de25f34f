/*
 * Runs the crossbar challenge: five kicks, each shown as a hit or miss icon, with a seconds
 * counter started by the first kick. A collision with this object during a kick records one hit.
 * Three seconds after each kick, onReset settles that kick's icon and advances the slot. After the
 * fifth kick it stops the counter and shows the score panel, which grants coins and saves and
 * uploads any new best.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TheCrossBar : MonoBehaviour {

	public ballScript ball;
	public ballPlayerContainer ballContainer;
	public ManqsScript manq;
	public Image[] icons;
	public Sprite hit, miss, dot;
	public ScorePanel scorePanel;
	public HitsTxtScript hitsTxt;
	public TimeTxtScript timeTxt;
	public GameObject starsParticles;
	public Text finalScoreTxt, highScoreTxt;
	public Text counter;
	private int index;
	/// <summary>
	/// Set once the current kick has hit, which blocks a second count and stops onReset from
	/// marking a miss.
	/// </summary>
	private bool spriteSet;
	private int time;
	private int finalScore;
	private int hits;
	private bool firstShot = true;
	public GameObject hotTryAgainBtn;
	public GameObject screenshotBtn;
	public int highscoreReward;
	public CoinsPanel coinsPanel;


	// Use this for initialization
	void Start () {
		coinsPanel.updateCoinsTxt ();
	}

	public void onBallShot(){
		
		if (firstShot) {
			// count ticks once per second until CancelInvoke in onReset or hotTryAgain.
			InvokeRepeating ("count", 0f, 1f);
			firstShot = false;
		}
		StartCoroutine (delayReset ());
	
	}

	IEnumerator delayReset(){
		yield return new WaitForSeconds (3f);
		onReset ();
		// After the fifth kick the ball is left in place behind the score panel.
		if(index != 5){
			randomize ();
			ball.reset ();
		}
	}

	void count(){
		time++;
		counter.text = time.ToString ();
	}

	public void onReset(){
		if (!spriteSet) {
			icons [index].sprite = miss;
		}
		index++;
		spriteSet = false;
		// index reaching 5 means every icon slot is filled.
		if (index == 5) {
			CancelInvoke ();
			scorePanel.gameObject.SetActive (true);
			screenshotBtn.SetActive (true);
			hotTryAgainBtn.SetActive (false);
			scorePanel.animIn ();
			hitsTxt.show (hits);
			timeTxt.show (time);
			finalScore = calculateScore ();
			finalScoreTxt.text = finalScore.ToString ();
			coinsPanel.changeCoins (3);
			if (finalScore > PlayerPrefs.GetInt ("crossbarHighscore")) {
				PlayerPrefs.SetInt ("crossbarHighscore", finalScore);
				highScoreTxt.text = "Amazing!\nNEW HIGHSCORE";
				coinsPanel.changeCoins(highscoreReward);
				starsParticles.SetActive (true);
				updateScore ();
			} else {
				highScoreTxt.text = "HIGHSCORE:  " + PlayerPrefs.GetInt ("crossbarHighscore");
			}
		}
	}

	private int calculateScore(){
		// The time is clamped to 20..60 and shifted to 0..40. For example, 4 hits in 30 seconds
		// gives 64 + (1 - 10/40)*4*5 = 64 + 15 = 79, and any time of 20 or less gets the full
		// bonus of 20.
		int cappedTime = time;
		if (time > 60)
			cappedTime = 60;
		cappedTime -= 20;
		if (cappedTime < 0)
			cappedTime = 0;
		
		float tScore = (1 - (cappedTime / 40f)) * hits * 5f;
		
		return (hits * hits * hits) + Mathf.RoundToInt (tScore);
	}

	private void randomize(){
		ballContainer.setPosition (new Vector3 (Random.Range (-25, 25), 0.11f, Random.Range (15, 33)));
		manq.setManq (Random.Range (0, 8));
	}

	void onHit(){
		icons [index].sprite = hit;
		spriteSet = true;
		hits++;
	}

	public void onTryAgain(){
		starsParticles.SetActive (false);
		for (int i = 0; i < 5; i++) {
			icons [i].sprite = dot;
		}

		hits = 0;
		time = 0;
		counter.text = time.ToString ();
		finalScore = 0;
		index = 0;
		spriteSet = false;
		firstShot = true;
		screenshotBtn.SetActive (false);
		hotTryAgainBtn.SetActive (true);
		scorePanel.animOut ();
		randomize ();
		ball.reset ();
	}

	public void hotTryAgain(){
		// Cancels the counter and any pending delayReset so a stale onReset cannot advance the new
		// round.
		CancelInvoke ();
		StopAllCoroutines ();
		for (int i = 0; i < 5; i++) {
			icons [i].sprite = dot;
		}
		
		hits = 0;
		time = 0;
		counter.text = time.ToString ();
		finalScore = 0;
		index = 0;
		spriteSet = false;
		firstShot = true;
		screenshotBtn.SetActive (false);
		hotTryAgainBtn.SetActive (true);
		randomize ();
		ball.reset ();
	}

	public void resetForScreenshot(){
		ball.reset ();
	}

	private void updateScore(){
		string url = "http://scores.example/FreeKickKings/funcs/updateCrossbarScore.php?idUser=" + PlayerPrefs.GetString ("userId") + "&score=" + finalScore;
		WWW www = new WWW (url);
		StartCoroutine (WaitForRequest (www));
	}

	IEnumerator WaitForRequest(WWW www){
		yield return www;
	}

	void OnCollisionEnter(Collision col){
		// spriteSet limits each kick to one hit even when the ball touches several times.
		if (col.gameObject.CompareTag ("b") && !spriteSet) {
			onHit ();
		} 
	}

	public int getFinalScore(){
		return finalScore;
	}
}

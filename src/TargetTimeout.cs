/*
 * Runs the timed target mode, scoring each kick that strikes this object by its distance from a
 * bullseye that is drawn by shifting the material's texture offset. onBallShot starts the
 * TimerScript countdown on the first kick. Two seconds after every kick, it either sets up a new
 * ball spot, target and manq layout, or ends the round if timeIsOut has already fired. Ending
 * first offers a paid last shot. Once that shot is spent or its panel ends, the score panel shows
 * the total, grants coins, and saves and uploads any new best. The isIdle, timeout and lastShot
 * flags decide which path runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TargetTimeout : MonoBehaviour {

	private Renderer rend;
	/// <summary>
	/// offsetZero is the texture offset for local position zero, and offsetAdapter scales local x
	/// and z into offset units.
	/// </summary>
	private Vector2 offsetZero = new Vector2 (-2.5f, -0.5f);
	private Vector2 offsetAdapter = new Vector2 (0.6f, 0.2f);
	private Vector3 targetPos;
	public Vector3 targetLocalPos;

	public LastShotPanel lastShotPanel;
	public ScorePanel scorePanel;
	public GameObject starsParticles;
	public ballScript ball;
	public ballPlayerContainer ballContainer;
	public ManqsScript manq;
	public Transform hitPoint;
	public Text highscore;
	public Text txtscoref;
	private float finalScore;
	public TimerScript timer;
	public ScoreShot scoreShot;
	public Text scoreTxt;
	/// <summary>
	/// True while no kick is in flight, so timeIsOut can end the round at once instead of waiting
	/// for waitToRandomize.
	/// </summary>
	private bool isIdle;
	private bool timeout;
	/// <summary>
	/// Set once the extra shot has been used or refused, so the next onTimeOut shows the final
	/// score instead of the last-shot panel.
	/// </summary>
	private bool lastShot;
	private bool firstShot;
	public GameObject hotTryAgainBtn;
	public GameObject screenshotBtn;
	public CoinsPanel coinsPanel;
	public EarnCoins earnCoinsPanel;

	public int lastshotCost;
	public int highscoreReward;

	// Use this for initialization
	void Start () {
		isIdle = true;
		timeout = false;
		lastShot = false;
		firstShot = true;

		rend = GetComponent<Renderer>();
		
		// For example, local (1, 0, 2) gives (0.6 - 2.5, 0.4 - 0.5) = (-1.9, -0.1), which slides
		// the drawn bullseye to match the stored target.
		Vector2 targetOffset = new Vector2(targetLocalPos.x * offsetAdapter.x, targetLocalPos.z * offsetAdapter.y) + offsetZero;
		rend.material.mainTextureOffset = targetOffset;
		
		// Keeps the target in world space, because OnBallHit measures distance against world
		// contact points.
		targetPos = transform.TransformPoint(targetLocalPos);
		coinsPanel.updateCoinsTxt();
	}

	public void setTargetPos(Vector3 p){
		// Does the inverse of Start: it converts the world point to local space before mapping x
		// and z to a texture offset.
		Vector3 localPos = transform.InverseTransformPoint(p);
		Vector2 targetOffset = new Vector2(localPos.x * offsetAdapter.x, localPos.z * offsetAdapter.y) + offsetZero;
		rend.material.mainTextureOffset = targetOffset;
		targetPos = p;
	}

	public Vector3 getTargetPos(){
		return targetPos;
	}

	public void OnBallHit(Vector3 hitPos){
		// Moves the hit marker to the contact's x and y at a fixed depth.
		hitPoint.position = new Vector3 (hitPos.x, hitPos.y, 49.89f);
		playerScript.reset ();
		// Scores inside one unit fall linearly from 10 toward 5, and further out they step down as
		// 4, 3, 2, then 1. For example, a distance of 0.3 gives 8.5 and a distance of 2.5 gives 3.
		float dis = Vector3.Distance (hitPos, targetPos);
		float s = 0f;
		if (dis < 1f)
			s = 10f - 5 * dis;
		else if (dis < 2f)
			s = 4f;
		else if (dis < 3f)
			s = 3f;
		else if (dis < 4f)
			s = 2f;
		else
			s = 1f;
		
		// Rounds to one decimal, and the running total is re-rounded the same way so float drift
		// does not show in the text.
		s = Mathf.RoundToInt (s*10)/10f;
		finalScore = Mathf.RoundToInt ((finalScore + s)*10)/10f;

		// Bonus seconds are only granted before timeout and never on the last shot. For example,
		// 9.5 adds 10 seconds, 8.5 adds 7 seconds and 7.5 adds 4 seconds.
		if (!timeout && !lastShot) {
			if (s > 9) {
				timer.addTime (10);
			} else if (s > 8) {
				timer.addTime (7);
			} else if (s > 7) {
				timer.addTime (4);
			}
		}

		scoreShot.gameObject.SetActive (true);
		scoreShot.show (s);
		// Delays the total's text update by one second so it changes after the shot popup appears.
		StartCoroutine (updateScoreTxt ());
	}

	public void onBallShot(){
		isIdle = false;
		// Only the first kick of a round starts the countdown, and the try-again methods set
		// firstShot again.
		if (firstShot) {
			timer.startCount ();
			firstShot = false;
		}
		StartCoroutine (waitToRandomize ());	
	}

	public void reset(){
		isIdle = true;
		ball.reset ();
		// Parks the hit marker below the field so it is hidden until the next hit.
		hitPoint.position = Vector3.up * -10f;
	}

	private void onTimeOut(){
		// The first timeout offers the last shot. When it is reached with lastShot set, the round
		// ends.
		if (!lastShot) {
			showLastShotPanel ();
		} else {
			txtscoref.text = finalScore.ToString ();
			scorePanel.gameObject.SetActive (true);
			screenshotBtn.SetActive (true);
			hotTryAgainBtn.SetActive (false);
			scorePanel.animIn ();
			// Three coins are granted for finishing, plus highscoreReward when the stored
			// "timeoutScore" is beaten.
			coinsPanel.changeCoins (3);
			if (finalScore > PlayerPrefs.GetFloat ("timeoutScore")) {
				highscore.text = "WOHOO!\nNEW HIGHSCORE";
				PlayerPrefs.SetFloat ("timeoutScore", finalScore);
				coinsPanel.changeCoins (highscoreReward);
				starsParticles.SetActive (true);
				updateScore ();
			} else {
				highscore.text = "HIGHSCORE:  " + PlayerPrefs.GetFloat ("timeoutScore");
			}
		}
	}
	private void updateScore(){
		// Formats the score with the invariant culture so the decimal separator is always a point,
		// then fires the request without reading its reply.
		string url = "http://scores.example/FreeKickKings/funcs/updateTimeoutScore.php?idUser=" + PlayerPrefs.GetString ("userId") + "&score=" + getFinalScore().ToString(System.Globalization.CultureInfo.InvariantCulture);
		WWW www = new WWW (url);
		StartCoroutine (WaitForRequest (www));
	}
	public void onTryAgain(){
		starsParticles.SetActive (false);
		timeout = false;
		lastShot = false;
		firstShot = true;
		finalScore = 0;
		scoreTxt.text = finalScore.ToString ();
		scorePanel.animOut ();
		screenshotBtn.SetActive (false);
		hotTryAgainBtn.SetActive (true);
		timer.onTryAgain ();
		reset ();
		randomize ();
	}

	public void onHotTryAgain(){
		// Stops a pending waitToRandomize and the timer's countdown, so a kick from the abandoned
		// round cannot end the new one.
		CancelInvoke ();
		StopAllCoroutines ();
		timeout = false;
		lastShot = false;
		firstShot = true;
		finalScore = 0;
		scoreTxt.text = finalScore.ToString ();
		lastShotPanel.gameObject.SetActive (false);
		screenshotBtn.SetActive (false);
		hotTryAgainBtn.SetActive (true);
		timer.onTryAgain ();
		timer.CancelInvoke ();
		reset ();
		randomize ();
	}

	public void randomize(){
		// The int overloads of Random.Range exclude the upper bound, so ball x is -25..24, z is
		// 15..32, target x is -3..2, target y is 0..1, and manq is 0..7.
		ballContainer.setPosition (new Vector3 (Random.Range (-25, 25), 0.11f, Random.Range (15, 33)));
		setTargetPos (new Vector3 (Random.Range (-3, 3), Random.Range (0, 2), 50));
		manq.setManq (Random.Range (0, 8));
	}

	IEnumerator waitToRandomize(){
		yield return new WaitForSeconds (2f);
		// If the clock ran out while the ball was flying, timeIsOut could not end the round then,
		// so it ends here.
		if (timeout)
			onTimeOut ();
		else{
			randomize ();
			reset ();
		}	
	}

	IEnumerator updateScoreTxt(){
		yield return new WaitForSeconds (1f);
		scoreTxt.text = finalScore.ToString ();
	}

	IEnumerator WaitForRequest(WWW www){
		yield return www;
	}

	private void showLastShotPanel(){
		lastShotPanel.gameObject.SetActive (true);
		lastShotPanel.show ();
	}

	/// <summary>
	/// Ends the round when the last-shot panel finishes without a purchase.
	/// </summary>
	public void onLastShotEnd(){
		lastShot = true;
		onTimeOut ();
	}

	public void onLastShotPressed(){
		// The shot is paid from the stored coin count, and without enough coins the panel is
		// swapped for the earn-coins offer.
		if(lastshotCost <= PlayerPrefs.GetInt("coins")){
			coinsPanel.changeCoins (-lastshotCost);
			lastShot = true;
			lastShotPanel.gameObject.SetActive (false);
			randomize ();
			reset ();

			Facebook.Unity.FB.LogAppEvent ("lastShotUse");
		}else{
			// Stops pending coroutines and invokes before the earn-coins panel opens.
			StopAllCoroutines ();
			CancelInvoke ();
			lastShotPanel.gameObject.SetActive (false);
			earnCoinsPanel.show (lastshotCost);
		}

	}

	public float getFinalScore(){
		return finalScore;
	}

	void OnCollisionEnter(Collision col){
		// Only objects tagged "b" count, and the first contact point is used as the hit position.
		if (col.gameObject.CompareTag ("b"))
			OnBallHit (col.contacts [0].point);
	}

	/// <summary>
	/// Called by TimerScript when the countdown reaches zero.
	/// </summary>
	public void timeIsOut(){
		timeout = true;
		if (isIdle)
			onTimeOut ();
	}

}

/*
 * Start places the ball, target and wall from the match params, then starts the match. Each hit's
 * score is added to the side that ImShooting names when the hit arrives. Two seconds after a shot,
 * the ball and hit marker reset and the manager hears onShotEnd. Every ending shows the result
 * panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Globalization;

/// <summary>
/// The multiplayer match's target: "multiParams" places ball, target and wall; each shot's score adds to the
/// shooter's total, and MultiplayerManager runs the turns.
/// </summary>
public class TargetMultiplayer : Target {

	public MultiplayerManager manager;
	public bool ImShooting;
	public GameObject turnIndicator;
	public GameObject oppTurnIndicator;
	public GameObject countdownWarning;
	public ballPlayerContainer ballContainer;
	public ManqsScript manq;
	public Image myAvatar;
	public Image oppAvatar;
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

	/// <summary>
	/// Each part is "x,y,z" read with the invariant culture, so decimals use dots: "1.5,0,49.9"
	/// gives (1.5, 0, 49.9).
	/// </summary>
	private Vector3 toVector(string s){
		string[] v = s.Split (',');
		return new Vector3 (float.Parse (v [0], CultureInfo.InvariantCulture), float.Parse (v [1], CultureInfo.InvariantCulture), float.Parse (v [2], CultureInfo.InvariantCulture));
	}

	public override void OnBallHit(Vector3 hitPos){
		LastShotScore = scoreHit (hitPos);
		if (ImShooting) {
			// Rounding the sum to tenths keeps the shown total to one decimal: (7.3 + 2.1) * 10
			// rounds to 94, giving 9.4 even if the float sum is a little off.
			myScore = Mathf.RoundToInt ((myScore + LastShotScore)*10)/10f;
			myScoreTxt.text = myScore.ToString ();
		} else {
			oppScore = Mathf.RoundToInt ((oppScore + LastShotScore)*10)/10f;
			oppScoreTxt.text = oppScore.ToString ();
		}
	}

	public override void onBallShot(){
		// Cleared so that a shot missing the target leaves 0; a hit within the next two seconds
		// overwrites it.
		LastShotScore = 0;
		if (ImShooting) {
			manager.onMyShot ();
			ball.setPlayable (false);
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
		// Unlike the other endings, this one passes no result to manager.onGameEnd.
		showResult ("YOU LOSE");
	}

	// the opponent left: the match is won
	public void oppForfeit(){
		showResult ("YOU WIN!");
		// The opponent's score goes to the manager as 0, whatever oppScore holds.
		manager.onGameEnd (myScore, 0);
	}

	private void showResult(string result){
		// This cancels a pending afterShot, so no ball reset or onShotEnd follows the result.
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

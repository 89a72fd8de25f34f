using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// The challenge scene's target. A non-empty "challengeParams" is a friend's challenge, placed by
/// ChallengeOnlineScript.setParams; else the player sets up a new one. One shot per attempt, whose score is the
/// attempt's score. The daily challenge's and the multiplayer match's targets score their hits as this one does.
/// </summary>
public class Target : MonoBehaviour {

	protected Renderer rend;
	private Vector2 offsetZero = new Vector2 (-2.5f, -0.5f);
	private Vector2 offsetAdapter = new Vector2 (0.6f, 0.2f);
	private Vector3 targetPos;
	public Vector3 targetLocalPos;

	public ScorePanel scorePanel;
	public GameObject starsParticles;
	public ballScript ball;
	public Transform hitPoint;
	public Text highscore;
	public Text txtscoref;
	public ScoreShot scoreShot;
	public GameObject setupView;
	public GameObject sendBtn;
	public CoinsPanel coinsPanel;
	public ChallengeOnlineScript challengeOnline;
	private float finalScore;
	private bool friendChallenge;

	// Use this for initialization
	void Start () {
		rend = GetComponent<Renderer>();

		Vector2 targetOffset = new Vector2(targetLocalPos.x * offsetAdapter.x, targetLocalPos.z * offsetAdapter.y) + offsetZero;
		rend.material.mainTextureOffset = targetOffset;

		targetPos = transform.TransformPoint(targetLocalPos);

		string p = PlayerPrefs.GetString ("challengeParams");
		friendChallenge = !string.IsNullOrEmpty (p);
		if (friendChallenge)
			challengeOnline.setParams (p);
		setupView.SetActive (!friendChallenge);
		coinsPanel.updateCoinsTxt();
	}

	public void setTargetPos(Vector3 p){
		Vector3 localPos = transform.InverseTransformPoint(p);
		Vector2 targetOffset = new Vector2(localPos.x * offsetAdapter.x, localPos.z * offsetAdapter.y) + offsetZero;
		rend.material.mainTextureOffset = targetOffset;
		targetPos = p;
	}

	public Vector3 getTargetPos(){
		return targetPos;
	}

	// 10 - 5 * distance within 1 of the target, then 4, 3, 2 and 1 per ring, to one decimal
	public static float shotScore(float dis){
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
		return Mathf.RoundToInt (s*10)/10f;
	}

	// marks the hit, shows its score and returns it
	protected float scoreHit(Vector3 hitPos){
		hitPoint.position = new Vector3 (hitPos.x, hitPos.y, 49.89f);
		playerScript.reset ();
		float s = shotScore (Vector3.Distance (hitPos, targetPos));

		scoreShot.gameObject.SetActive (true);
		scoreShot.show (s);
		return s;
	}

	public virtual void OnBallHit(Vector3 hitPos){
		finalScore = scoreHit (hitPos);
	}

	void OnCollisionEnter(Collision col){
		if (col.gameObject.CompareTag ("b"))
			OnBallHit (col.contacts [0].point);
	}

	public virtual void onBallShot(){
		finalScore = 0;
		StartCoroutine (showScore ());
	}

	IEnumerator showScore(){
		yield return new WaitForSeconds (2f);
		txtscoref.text = finalScore.ToString ();
		scorePanel.gameObject.SetActive (true);
		scorePanel.animIn ();
		if (friendChallenge) {
			float best = PlayerPrefs.GetFloat ("challengeHighscore");
			if (finalScore > best) {
				highscore.text = "WOHOO!\nNEW HIGHSCORE";
				PlayerPrefs.SetFloat ("challengeHighscore", finalScore);
				starsParticles.SetActive (true);
				challengeOnline.updateChallenge (finalScore);
			} else {
				highscore.text = "HIGHSCORE:  " + best;
			}
		} else {
			sendBtn.SetActive (true);
		}
	}

	public virtual void onTryAgain(){
		starsParticles.SetActive (false);
		finalScore = 0;
		sendBtn.SetActive (false);
		scorePanel.animOut ();
		ball.reset ();
		hitPoint.position = Vector3.up * -10f;
	}

	public float getFinalScore(){
		return finalScore;
	}

	// 1: the challenge was sent, 0: it wasn't, and may be sent again
	public void challengeCallback(int i){
		if (i == 1) {
			Toast.show (LanguageManager.lang.challenge_sent);
			sendBtn.SetActive (false);
		} else {
			Toast.show (LanguageManager.lang.error_internet);
		}
	}
}

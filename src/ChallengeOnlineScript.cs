/*
 * Passes a level's layout and scores between the game, the game server and Facebook. getParams
 * turns the ball, target and manq positions plus the manq index into a pipe-separated string, and
 * setParams parses that string back; setDCParams reads a shorter daily form. addChallenge,
 * updateChallenge and setDCscore send GET requests with the user id and score, but only
 * addChallenge reports its result, to target.challengeCallback. After a delay, updateChallenge
 * also sends Facebook app requests.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using System.Globalization;

public class ChallengeOnlineScript : MonoBehaviour {


	public ballPlayerContainer ballContainer;
	public ManqsScript  manq;
	public Target target;
	public TargetDC targetDC;

	private Vector3 ballPos;
	private Vector3 targetPos;
	private Vector3 manqPos;
	private int manqNb;

	// Use this for initialization
	void Start () {
		
	}

	public void onPlusCoins(){
	}

	public void addChallenge(){
		StartCoroutine (addChallengeCo ());
	}
	IEnumerator addChallengeCo()
	{
		// The score uses invariant culture, so the decimal separator stays a dot on every device
		// locale.
		string url = "http://freekick.example/FreeKickKings/funcs/addChallenge.php?id="+PlayerPrefs.GetString("userId")+"&params="+getParams()+"&score="+target.getFinalScore().ToString(CultureInfo.InvariantCulture);
		WWW www = new WWW(url);
		yield return www;
		if(www.error==null){
			// 1 reports success; 0 reports any network or HTTP error.
			target.challengeCallback(1);
		}else{
			target.challengeCallback(0);
		}
	}
	public void updateChallenge(float score){
		// The ids are read before the coroutines start, so later PlayerPrefs changes do not change
		// who gets notified.
		string challengerId = PlayerPrefs.GetString("challengerId");
		string highscorerId = PlayerPrefs.GetString("highscorerId");
		string userId = PlayerPrefs.GetString("userId");
		string url = "http://freekick.example/FreeKickKings/funcs/updateChallenge.php?id="+PlayerPrefs.GetString("challengeId")+"&userId="+PlayerPrefs.GetString("userId")+"&score="+score.ToString(CultureInfo.InvariantCulture);
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequest(www));
		StartCoroutine(sendAppRequests(userId,challengerId,highscorerId));
	}

	/// <summary>
	/// The challenger is notified whenever the player is not the challenger; the previous high
	/// scorer is notified when that is neither the player nor the challenger. Example: player A
	/// beats B's challenge held by C, so C gets the surpassed message and B gets the try-harder
	/// one.
	/// </summary>
	private IEnumerator sendAppRequests(string userId,string challengerId,string highscorerId){
		// Waits three seconds before any app request is sent.
		yield return new WaitForSeconds(3f);
		if(userId.Equals(challengerId)){
			if(!userId.Equals(highscorerId)){
				FB.AppRequest(
						"I surpassed you on my challenge!",
						new string[] { highscorerId },
						null,
						null,
						null,
						null,
						"You made it! Let them know who's the best now!",
						null
						);
			}
		}else{
			if(!userId.Equals(highscorerId)){
				if(!challengerId.Equals(highscorerId)){
					FB.AppRequest(
						"I surpassed you on " + PlayerPrefs.GetString("challengerUsername") + "'s challenge!",
						new string[] { highscorerId },
						null,
						null,
						null,
						null,
						"You made it! Let them know who's the best now!",
						null
						);
					FB.AppRequest(
						"Try harder in your next challenge. Check my new score!",
						new string[] { challengerId },
						null,
						null,
						null,
						null,
						"You made it! Let them know who's the best now!",
						null
						);
				}else{
					FB.AppRequest(
						"Try harder in your next challenge. Check my new score!",
						new string[] { challengerId },
						null,
						null,
						null,
						null,
						"You made it! Let them know who's the best now!",
						null
						);
				}
			}else{
				FB.AppRequest(
						"Try harder in your next challenge. Check my new score!",
						new string[] { challengerId },
						null,
						null,
						null,
						null,
						"You made it! Let them know who's the best now!",
						null
						);
			}
		}
	}

	/// <summary>
	/// Example input 1.5,0,20|0,2,50|0,0,30|2 puts the ball at (1.5,0,20), the target at (0,2,50)
	/// and manq 2 at (0,0,30); fewer than four parts, or fewer than three numbers in a vector,
	/// throws.
	/// </summary>
	public void setParams(string p){
		//x,y,z|x,y,z|x,y,z|manqIndex
		string[] parts = p.Split('|');
		string bp = parts[0];
		string tp = parts[1];
		string mp = parts[2];
		int mi = int.Parse(parts[3]);

		string[] bpv = bp.Split(',');
		Vector3 bv = new Vector3(float.Parse(bpv[0], CultureInfo.InvariantCulture),float.Parse(bpv[1], CultureInfo.InvariantCulture),float.Parse(bpv[2], CultureInfo.InvariantCulture));
		ballContainer.setPosition(bv);

		string[] tpv = tp.Split(',');
		Vector3 tv = new Vector3(float.Parse(tpv[0], CultureInfo.InvariantCulture),float.Parse(tpv[1], CultureInfo.InvariantCulture),float.Parse(tpv[2], CultureInfo.InvariantCulture));
		target.setTargetPos(tv);

		string[] mpv = mp.Split(',');
		Vector3 mv = new Vector3(float.Parse(mpv[0], CultureInfo.InvariantCulture),float.Parse(mpv[1], CultureInfo.InvariantCulture),float.Parse(mpv[2], CultureInfo.InvariantCulture));

		manq.setManq(mi,mv);


	}

	/// <summary>
	/// Also stores the positions and index it reads in the fields before formatting; the output
	/// round-trips through setParams.
	/// </summary>
	public string getParams(){
		ballPos = ballContainer.getPosition();
		targetPos = target.getTargetPos();
		manqPos = manq.getManqPos();
		manqNb = manq.getManqNumber();
		string ballPosS = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", ballPos.x, ballPos.y, ballPos.z);
		string tP = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", targetPos.x, targetPos.y, targetPos.z);
		string mP = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", manqPos.x, manqPos.y, manqPos.z);
		return ballPosS+"|"+tP+"|"+mP+"|"+manqNb;
	}

	/// <summary>
	/// Works like setParams for the ball and target, but the third part is only a manq index and
	/// the position goes to the daily target.
	/// </summary>
	public void setDCParams(string p){
		//x,y,z|x,y,z|manqNb

		string[] parts = p.Split('|');
		string bp = parts[0];
		string tp = parts[1];
		int mi = int.Parse(parts[2]);

		string[] bpv = bp.Split(',');
		Vector3 bv = new Vector3(float.Parse(bpv[0], CultureInfo.InvariantCulture),float.Parse(bpv[1], CultureInfo.InvariantCulture),float.Parse(bpv[2], CultureInfo.InvariantCulture));
		ballContainer.setPosition(bv);

		string[] tpv = tp.Split(',');
		Vector3 tv = new Vector3(float.Parse(tpv[0], CultureInfo.InvariantCulture),float.Parse(tpv[1], CultureInfo.InvariantCulture),float.Parse(tpv[2], CultureInfo.InvariantCulture));
		targetDC.setTargetPos(tv);

		manq.setManq(mi);

	}

	public void setDCscore(float score){
		// Sends the stored currentDCRewardDate along with the user id and score.
		string completeURL = "http://freekick.example/FreeKickKings/funcs/DC.php?op=add&userId="+PlayerPrefs.GetString("userId")+"&score="+score.ToString(CultureInfo.InvariantCulture)+"&date="+PlayerPrefs.GetString("currentDCRewardDate");
		WWW www = new WWW(completeURL);
		StartCoroutine(WaitForRequest(www));
	}

	/// <summary>
	/// Only waits for the request to finish; the response is ignored.
	/// </summary>
	private IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
    }

	private IEnumerator getParamsFromServer(){
		WWW www = new WWW("http://freekick.example/FreeKickKings/funcs/DC.php?op=params");
        yield return www;
        setDCParams(www.text);
	}
}

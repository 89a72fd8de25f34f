/*
 * Fills one challenge row from a server record and starts that challenge when the row is clicked.
 * initializeItem decodes the record and sets the labels. setAvatar then loads a cached avatar
 * file, or asks the Facebook Graph API for a picture URL, downloads the picture and caches it as a
 * JPG. onChallengeClick passes the record's fields to the challenge scene through PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Globalization;

public class ChallengeItemScript : MonoBehaviour {
	
	public Image avatar;
	public Text titleTxt;
	public Text highscoreTxt;
	public Text highscorerTxt;
	public GameObject newGo;

	private string challengeId;
	private string userName;
	private string parms;
	private string highScorer;
	private string challengerId;
	private float highScore;

	// Use this for initialization
	void Start () {
		GetComponent<RectTransform> ().localScale = Vector3.one;
	}
	
	/// <summary>
	/// Expects six fields in order: id, Base64 UTF-8 name, params, invariant-culture high score,
	/// Base64 UTF-8 high scorer, challenger id; bad Base64 or a non-numeric score throws
	/// FormatException.
	/// </summary>
	public void initializeItem(string[] challenge){
		challengeId=challenge[0];
		byte[] data = Convert.FromBase64String(challenge[1]);
		userName = System.Text.Encoding.UTF8.GetString(data);
		parms=challenge[2];
		highScore=float.Parse(challenge[3], CultureInfo.InvariantCulture);
		byte[] data2 = Convert.FromBase64String(challenge[4]);
		highScorer = System.Text.Encoding.UTF8.GetString(data2);
		challengerId=challenge[5];
		titleTxt.text=userName+"'s Challenge";
		highscoreTxt.text=highScore.ToString("0.0");
		highscorerTxt.text=highScorer;
		setAvatar(challengerId);
	}

	/// <summary>
	/// Returns null unless the resolved path lies strictly inside the avatars folder beside the
	/// data folder; for example, an id of ../x resolves outside it and yields null, so nothing is
	/// read or written.
	/// </summary>
	private static string getAvatarPath(string id){
		string dir = Path.GetFullPath(Application.dataPath + "/../avatars") + Path.DirectorySeparatorChar;
		string path = Path.GetFullPath(Application.dataPath + "/../avatars/" + id);
		if (path.Length <= dir.Length || !path.StartsWith(dir, StringComparison.Ordinal))
			return null;
		return path;
	}

	private void setAvatar(string id){
		string path = getAvatarPath(id);
		if (path != null && File.Exists(path)){
			byte[] bytes = File.ReadAllBytes (path);
			// LoadImage resizes the texture to the stored image, so 128x128 is only the starting
			// size.
			Texture2D tex = new Texture2D(128, 128, TextureFormat.RGB24, false);
			tex.LoadImage (bytes);
			avatar.sprite= Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero );
		}else{
			getAvatarFromFb(id);
		}
	}

	private void getAvatarFromFb(string id){
				// With redirect=false the response holds a data.url field instead of the image
				// itself; on a Graph error the avatar is left unchanged.
				FB.API (id+ "/picture?redirect=false&height=32&width=32", HttpMethod.GET, (IGraphResult result) => {
			if (result.Error == null) {
	            IDictionary data = result.ResultDictionary["data"] as IDictionary;
	            string url= data["url"].ToString();
	            WWW www = new WWW(url);
	            StartCoroutine(downloadAvatar(www,id));
	        }
	    });
	}

	IEnumerator downloadAvatar(WWW www,string id){
		yield return www;
		if (www.error != null)
			yield break;
		Texture2D tex = new Texture2D(32, 32, TextureFormat.RGB24, false);
        www.LoadImageIntoTexture(tex);
		avatar.sprite= Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero );
		byte[] bytes = tex.EncodeToJPG();
		string path = getAvatarPath(id);
		if (path != null)
			File.WriteAllBytes (path, bytes);
	}

	public void onChallengeClick(){
		MenuPanel.slideDown ();
		if(!challengerId.Equals(PlayerPrefs.GetString("userId")))
			FB.LogAppEvent ("playedFriendChallenge");
		PlayerPrefs.SetString ("challengeId", challengeId);
		PlayerPrefs.SetString ("challengeParams", parms);
		PlayerPrefs.SetFloat ("challengeHighscore", highScore);
		PlayerPrefs.SetString ("challengerId", challengerId);
		PlayerPrefs.SetString ("challengerUsername", userName);
		PlayerPrefs.SetString ("highscorerId", highScorer);
		// Waits 1.2 seconds after slideDown, then loads the challenge scene asynchronously.
		StartCoroutine (delayLoadScene("challengeScene"));
	}

	IEnumerator delayLoadScene(string s){
		yield return new WaitForSeconds (1.2f);
		SceneManager.LoadSceneAsync (s);
	}

	public void setNew(){
		newGo.SetActive (true);
	}
}

/*
 * Fills one daily-contest leaderboard row: a medal and throne by rank, a reward by rank, a tint on
 * the player's own row, and an avatar. The avatar comes from a local cache, or else from the
 * Facebook Graph API, and is then cached.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

using System.IO;
using System;

public class DCScoreItemScript : MonoBehaviour {

	private string id;
	private string userName;

	public Text rankTxt;
	public Text nameTxt;
	public Text rewardTxt;
	public Image avatar;
	public GameObject throne;
	public Image medal;
	public Sprite medalGold;
	public Sprite medalSilver;
	public Sprite medalBronze;
	

	private int rank;

	// Use this for initialization
	void Start () {
		GetComponent<RectTransform> ().localScale = Vector3.one;
	}
	
	/// <summary>
	/// Ranks 1 to 3 get gold, silver and bronze medals; rank 1 also gets the throne and a row
	/// height of 75.
	/// </summary>
	public void initializeItem(int r,string[] scoreItem){
		if(r==1){
			medal.gameObject.SetActive(true);
			medal.sprite=medalGold;
			throne.SetActive(true);
	 		this.GetComponent<LayoutElement>().preferredHeight = 75;
		}
		if(r==2){
			medal.gameObject.SetActive(true);
			medal.sprite=medalSilver;
		}
		if(r==3){
			medal.gameObject.SetActive(true);
			medal.sprite=medalBronze;
		}
		
		// scoreItem[0] is the user id and scoreItem[1] a Base64 UTF-8 name; invalid Base64 throws
		// FormatException.
		id=scoreItem[0];
		byte[] data = Convert.FromBase64String(scoreItem[1]);
		userName=System.Text.Encoding.UTF8.GetString(data);
		int reward;
		// Reward tiers: rank 1 gets 2000, rank 2 gets 1500, ranks up to 10 get 1000 and the rest
		// get 500, so rank 3 also gets 1000.
		if(r==1){
			reward=2000;
		}
		else if(r==2){
			reward=1500;
		}else if(r<=10){
			reward=1000;
		}else{
			reward=500;
		}
		rank=r;
		// Gives the row that matches the stored userId a pale yellow tint.
		if(id.Equals(PlayerPrefs.GetString("userId"))){
			this.GetComponent<Image>().color = new Color(1f, 1f, 0.8f);
		}
		nameTxt.text=userName;
		rewardTxt.text=reward+"";
		rankTxt.text="#"+rank;
		setAvatar(id);
	}


	/// <summary>
	/// Returns null unless the resolved path stays strictly inside the avatars folder; an id such
	/// as ../x gives null, and the avatar is then neither read from nor saved to disk.
	/// </summary>
	private static string getAvatarPath(string id){
		string dir = Path.GetFullPath(Application.dataPath + "/../avatars") + Path.DirectorySeparatorChar;
		string path = Path.GetFullPath(Application.dataPath + "/../avatars/" + id);
		if (path.Length <= dir.Length || !path.StartsWith(dir, StringComparison.Ordinal))
			return null;
		return path;
	}

	protected void setAvatar(string id){
		string path = getAvatarPath(id);
		if (path != null && File.Exists(path)){
			byte[] bytes = File.ReadAllBytes (path);
			Texture2D tex = new Texture2D(128, 128, TextureFormat.RGB24, false);
			tex.LoadImage (bytes);
			avatar.sprite= Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero );
		}else{
			getAvatarFromFb(id);
		}
	}

	private void getAvatarFromFb(string id){
				FB.API (id+ "/picture?redirect=false&height=32&width=32", HttpMethod.GET, (IGraphResult result) => {
			if (result.Error == null) {
	            IDictionary data = result.ResultDictionary["data"] as IDictionary;
	            string url= data["url"].ToString();
	            WWW www = new WWW(url);
	            StartCoroutine(downloadAvatar(www,id));
	        }
	    });
	}

	/// <summary>
	/// A failed download leaves the avatar unchanged; a successful one is shown and saved as a JPG
	/// under the id.
	/// </summary>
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
}

using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// A leaderboard row: rank, name and score, medals for the first three, the player's own row marked; the avatar is
/// loaded as the daily challenge's rows load it.
/// </summary>
public class ScoreItemScript : DCScoreItemScript {

	public Text scoreTxt;

	public void initializeTimeoutItem(int r,string[] scoreItem){
		initializeRow(r,scoreItem,float.Parse(scoreItem[2], System.Globalization.CultureInfo.InvariantCulture).ToString("0.0"));
	}

	public void initializeCrossbarItem(int r,string[] scoreItem){
		initializeRow(r,scoreItem,int.Parse(scoreItem[2]).ToString());
	}

	private void initializeRow(int r,string[] scoreItem,string score){
		if(r<=3){
			medal.gameObject.SetActive(true);
			medal.sprite = r==1 ? medalGold : r==2 ? medalSilver : medalBronze;
		}
		string id=scoreItem[0];
		if(id.Equals(PlayerPrefs.GetString("userId"))){
			this.GetComponent<Image>().color = new Color(1f, 1f, 0.8f);
		}
		rankTxt.text="#"+r;
		nameTxt.text=System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(scoreItem[1]));
		scoreTxt.text=score;
		setAvatar(id);
	}
}

/*
 * Shows the coin balance and animates changes to it. changeCoins saves the new total to
 * PlayerPrefs at once, then counts the label toward it while an in or out animation plays.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CoinsPanel : MonoBehaviour {

	public EarnCoins earnCoinsPanel;
	public Text coinsTxt;
	public Animator coinsAnim;
	public SFX sfx;

	// Use this for initialization
	void Start () {
	}
	
	public void updateCoinsTxt(){
		coinsTxt.text=PlayerPrefs.GetInt("coins").ToString();
	}

	public void setCoinsTxt(int i){
		coinsTxt.text=i.ToString();
	}

	public void changeCoins(int i){
		StartCoroutine(changeCoinsCo(i));
	}

	public void onCoinsPlusClick(){
		earnCoinsPanel.show();
	}

	IEnumerator changeCoinsCo(int i){
		double actualCoinValue = PlayerPrefs.GetInt("coins");
		int total = (int)actualCoinValue + i;
		PlayerPrefs.SetInt("coins",total);
		coinsAnim.SetBool("stop",false);
		if(i>0){
			sfx.playCoinsIn();
			coinsAnim.Play("coinsIn");
			// Closes 10% of the remaining gap every 0.03 s until within 0.95; adding 50 to 100
			// makes the label show 105, 110 and so on, then exactly 150.
			while(total - 0.95 > actualCoinValue){
				actualCoinValue += (total - actualCoinValue) * 0.1;
				setCoinsTxt((int)System.Math.Ceiling(actualCoinValue));
				yield return new WaitForSeconds(0.03f);
			}
		}else{
			coinsAnim.Play("coinsOut");
			while(total + 0.95 < actualCoinValue){
				actualCoinValue += (total - actualCoinValue) * 0.1;
				setCoinsTxt((int)System.Math.Floor(actualCoinValue));
				yield return new WaitForSeconds(0.03f);
			}
		}
		coinsAnim.SetBool("stop",true);
		setCoinsTxt(total);
	}
}

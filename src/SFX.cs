/*
 * Sets both sounds to the saved sfxVolume at Start, then plays either one on request; a volume
 * that was never saved reads as 0, which silences them.
 */
using UnityEngine;

public class SFX : MonoBehaviour {

	public AudioSource kick;
	public AudioSource coinsIn;

	// Use this for initialization
	void Start () {
		kick.volume = PlayerPrefs.GetFloat ("sfxVolume");
		coinsIn.volume = PlayerPrefs.GetFloat ("sfxVolume");
	}

	public void playKick(){
		kick.Play ();
	}

	public void playCoinsIn(){
		coinsIn.Play ();
	}
}

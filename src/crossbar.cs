/*
 * Plays the crossbar's clang scaled by impact speed and the saved effects volume. For example, a
 * speed of 20 gives 0.78 times the setting.
 */
using UnityEngine;

public class crossbar : MonoBehaviour {

	AudioSource audioSource;

	// Use this for initialization
	void Start () {
		audioSource = GetComponent<AudioSource> ();
		audioSource.volume = PlayerPrefs.GetFloat ("sfxVolume");
	}

	void OnCollisionEnter(Collision col){
		// Only objects named "ball" trigger the sound.
		if (col.gameObject.name == "ball") {
			audioSource.volume = PlayerPrefs.GetFloat ("sfxVolume") * col.relativeVelocity.magnitude * 0.039f;
			audioSource.Play ();
		}
	}

}

/*
 * Once at start, sets the attached AudioSource volume from the saved envVolume preference.
 */
using UnityEngine;

public class AmbientSound : MonoBehaviour {

	private AudioSource audioSource;

	// Use this for initialization
	void Start () {
		audioSource = GetComponent<AudioSource>();
		audioSource.volume = PlayerPrefs.GetFloat("envVolume");
	}
}

/*
 * Loads the scene named home whenever onBackBtn is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackBtn : MonoBehaviour {

	public void onBackBtn(){
		SceneManager.LoadScene("home");
	}
}

using UnityEngine;
using UnityEngine.SceneManagement;

public class LogoScript : MonoBehaviour {

	void Start () {
		// set when the game is open
		PlayerPrefs.SetInt ("launch", 1);

		// set false challenge mode
		PlayerPrefs.SetInt ("challenges", 0);

		// set graphics for first time
		if (!PlayerPrefs.HasKey ("graphics2")) {
			// On first launch quality level 1 is both saved and applied, so the next launch
			// follows the else branch.
			PlayerPrefs.SetInt ("graphics2", 1);
			QualitySettings.SetQualityLevel (1, true);
		} else {
			// set as user preference
			QualitySettings.SetQualityLevel (PlayerPrefs.GetInt ("graphics2"), true);
		}
	}

	// called after logo animation
	public void onAnimEnd(){
		// Holds the last logo frame for 1.5 seconds before the home scene loads.
		Invoke("loadHome", 1.5f);
	}

	private void loadHome(){
		SceneManager.LoadScene("home");
	}
}

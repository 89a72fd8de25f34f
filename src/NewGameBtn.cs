/*
 * Starts a new game in one of three modes: the menu panel slides down with its loading view, then
 * the scene loads asynchronously 1.2 seconds later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class NewGameBtn : MonoBehaviour
{

    public void onNewChallengeClick()
    {
        MenuPanel.slideDown();
        // A new challenge clears any stored challenge and its best score.
        PlayerPrefs.SetString("challengeId", string.Empty);
        PlayerPrefs.SetString("challengeParams", string.Empty);
        PlayerPrefs.SetFloat("challengeHighscore", 0f);

        StartCoroutine(loadGameScene("challengeScene"));
    }

    public void onNewTimeoutClick()
    {
        MenuPanel.slideDown();
        StartCoroutine(loadGameScene("timeoutScene"));
    }

    public void onNewCrossbarClick()
    {
        MenuPanel.slideDown();
        StartCoroutine(loadGameScene("crossbarScene"));
    }

    private IEnumerator loadGameScene(string s)
    {
        yield return new WaitForSeconds(1.2f);
        SceneManager.LoadSceneAsync(s);
    }
}

/*
 * Loads the named scene at once, with no exit animation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OpenSceneScript : MonoBehaviour
{

    public void openScene(string s)
    {
        SceneManager.LoadScene(s);
    }
}

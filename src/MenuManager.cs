/*
 * Plays the menu's exit animation and loads the named scene 1.2 seconds later, giving the
 * animation time to finish.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{

    private Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();
    }


    public void onElementClick(string s)
    {
        anim.Play("menuOut");
        StartCoroutine(loadsc(s));
    }

    private IEnumerator loadsc(string s)
    {
        yield return new WaitForSeconds(1.2f);
        SceneManager.LoadScene(s);
    }


}

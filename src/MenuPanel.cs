/*
 * Lets other scripts, through static fields, slide this panel down and reveal a loading object.
 */
using UnityEngine;

public class MenuPanel : MonoBehaviour
{
    public static Animator anim;
    public static GameObject loading;

	void Start ()
    {
        anim = GetComponent<Animator>();
        // GameObject.Find only finds active objects, so loading must be active until this line
        // hides it.
        loading = GameObject.Find("loading");
        loading.SetActive(false);
	}

    public static void slideDown()
    {
        anim.Play("slideDown");
        loading.SetActive(true);
    }

    public void disable()
    {
        gameObject.SetActive(false);
    }

}

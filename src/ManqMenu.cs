/*
 * Plays this object's Animator hide and show states; activeFalse deactivates the object, which
 * must be reactivated before showMenu can play.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManqMenu : MonoBehaviour
{
    Animator anim;

	void Start ()
    {
        anim = GetComponent<Animator> ();
	}

	void Update ()
    {
	
	}

    public void hideMenu()
    {
        anim.Play("manqMenuHide");
    }

    public void showMenu()
    {
        anim.Play("manqMenu");
    }

    public void activeFalse()
    {
        gameObject.SetActive(false);
    }
}

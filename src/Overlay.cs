/*
 * Plays the overlay's show and hide animations; onAnimEnd deactivates it, so callers re-enable the
 * object before calling show.
 */
using UnityEngine;
using UnityEngine.UI;

public class Overlay : MonoBehaviour
{
    private Animator anim;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public void show()
    {
        anim.Play("overlayShow");
    }

    public void hide()
    {
        anim.Play("overlayHide");
    }

    public void onAnimEnd()
    {
        gameObject.SetActive(false);
    }
}

/*
 * Shows a "+N" label by playing the showAddedTime animation; the object deactivates itself at
 * start and again when onAnimEnd is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddedTimeScript : MonoBehaviour
{

    private Animator anim;
    private Text txt;

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
        txt = GetComponent<Text>();
        gameObject.SetActive(false);
    }

    public void show(int t)
    {
        txt.text = "+" + t;
        anim.Play("showAddedTime");
    }

    public void onAnimEnd(){
        gameObject.SetActive(false);
    }

}

/*
 * Shows a shot's score by setting its text and playing showScoreShot. The object hides itself at
 * Start and again in onAnimEnd, and show works only after Start has filled the references.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreShot : MonoBehaviour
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

    public void show(float s)
    {
        txt.text = s.ToString();
        anim.Play("showScoreShot");
    }

    public void onAnimEnd(){
        gameObject.SetActive(false);
    }

}

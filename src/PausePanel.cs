/*
 * Shows a pause panel over an overlay; the single-player version freezes time once its show
 * animation ends, and the multiplayer version never does.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PausePanel : MonoBehaviour
{
    private Animator anim;
    public Overlay overlay;
    private bool multi;

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    public void show()
    {
        multi = false;
        overlay.gameObject.SetActive(true);
        overlay.show();
        anim.Play("pausePanelShow");
    }

    public void showMulti()
    {
        multi = true;
        overlay.gameObject.SetActive(true);
        overlay.show();
        anim.Play("pausePanelShow");
    }

    public void hide()
    {
        // Time is restored first, because an Animator in normal update mode does not advance while
        // timeScale is 0, and the hide animation would stall.
        Time.timeScale = 1;
        overlay.hide();
        anim.Play("pausePanelHide");
    }

    public void onShowEnd()
    {
        if (!multi)
        {
            Time.timeScale = 0;
        }
    }

    public void onResumeClick()
    {
        hide();
    }

    public void onMainMenuClick()
    {
        // timeScale is global and survives scene loads, so it is reset before leaving.
        Time.timeScale = 1;
        SceneManager.LoadScene("home");
    }

    public void onModeMenuClick(string s)
    {
        Time.timeScale = 1;
        SceneManager.LoadScene(s);
    }
}

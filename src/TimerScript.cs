/*
 * Counts the timed mode's clock down once per second and scales the gauge against 60 seconds. When
 * the clock reaches zero, it tells TargetTimeout, freezes the ball and stops ticking.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerScript : MonoBehaviour {

	public Text timerTxt;
	public int startTime;
	private int time;
	private Image gauge;
	public TargetTimeout target;
	public ballScript ball;
	public AddedTimeScript addedTime;

	// Use this for initialization
	void Start () {
		time = startTime;
		gauge = GetComponent<Image> ();
		timerTxt.text = time.ToString ();
	}
	
	public void startCount(){
		// Called on the first kick, and after reaching zero it is only restarted by another call.
		InvokeRepeating ("countDown", 0f, 1f);
	}

	void countDown(){
		time--;
		timerTxt.text = time.ToString ();
		gauge.fillAmount = time / 60f;
		// This checks for exactly zero on every tick after the decrement.
		if (time == 0) {
			target.timeIsOut ();
			ball.setPlayable (false);
			CancelInvoke ();
		}
	}

	public void onTryAgain(){
		time = startTime;
		timerTxt.text = time.ToString ();
		gauge.fillAmount = time / 60f;
	}

	public void addTime(int t){
		// The text is only refreshed on the next tick.
		time += t;
		gauge.fillAmount = time / 60f;
		addedTime.gameObject.SetActive (true);
		addedTime.show(t);
	}
}

/*
 * Maps the player's 1-based power and curve indices, from 1 to 4, onto tables and writes them into
 * ballScript's statics. The shared animator plays the kick and idle clips.
 */
using UnityEngine;

public class playerScript : MonoBehaviour {
	/// <summary>
	/// This is static, so the last instance to start controls the animator.
	/// </summary>
	static Animator anim;
	public float animDuration;
	public int powerIndex;
	public int curveIndex;
	private int power;
	private float curve;
	private int[] powers = new int[]{1400, 1500, 1600,1700};
	private float[] curves = new float[]{0.5f, 0.75f, 1f, 1.25f};

	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator> ();
		power = powers [powerIndex - 1];
		curve = curves [curveIndex - 1];
		ballScript.playerAnimDuration = animDuration;
		ballScript.curveLimit = curve;
		ballScript.power = power;
		// For example, powerIndex 3 gives 1600 power and a multiplier of 1.1.
		ballScript.curveMultiplier = 1f + (power-1500) * 0.001f;
			}

	public static void move() {
		anim.Play ("shoot");
	}

	public static void reset(){
		anim.Play ("idle");
	}
}

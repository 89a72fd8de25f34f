/*
 * Swaps the attached Image to sprites[i]; i must be a valid index into sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallsLeft : MonoBehaviour {

	private Image img;
	public Sprite[] sprites = new Sprite[4];


	// Use this for initialization
	void Start () {
		img=GetComponent<Image>();
	}
	
	public void updateImage(int i){
		img.sprite=sprites[i];
	}
}

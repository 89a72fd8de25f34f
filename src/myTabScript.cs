/*
 * One of a pair of list tabs that starts disabled. Enabling brings it to the front, swaps the
 * sprite and resets the list's position, and disabling moves the list up 500 units.
 */
using UnityEngine;
using UnityEngine.UI;

public class myTabScript : MonoBehaviour {

	public RectTransform itemsList;
	private RectTransform rectTransform;
	private Image img;
	
	private bool isEnabled;
	public Sprite on;
	public Sprite off;
	// Use this for initialization
	void Start () {
		isEnabled = false;
		rectTransform = GetComponent<RectTransform> ();
		img = GetComponent<Image> ();
	}
	
	
	public void enableTab(){
		// The guard makes repeated calls do nothing.
		if (!isEnabled) {
			rectTransform.SetAsLastSibling ();
			img.sprite = on;
			isEnabled = true;
			itemsList.anchoredPosition = Vector2.zero;
		}
	}
	
	public void disableTab(){
		if (isEnabled) {
			img.sprite = off;
			isEnabled = false;
			itemsList.anchoredPosition = Vector2.up*500;
		}
	}
}

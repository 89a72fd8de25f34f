/*
 * Places the ball and player so they face the goal, and dresses the scene from saved choices. Each
 * kit list is a comma-separated PlayerPrefs string indexed by a stored number.
 */
using UnityEngine;

public class ballPlayerContainer : MonoBehaviour {

	public Transform goal;
	public Renderer ball, field;
	public Transform decorContainer;
	public bool multiplayerMode;
	
	// Use this for initialization
	void Start () {
		transform.LookAt (new Vector3 (goal.position.x, 0.11f, goal.position.z));
	
		// For example, "players" = "a,b,c" with p = 1 selects "b" and loads "players/b" from
		// Resources.
		string[] playerKits = PlayerPrefs.GetString ("players").Split (',');
		string[] fieldKits = PlayerPrefs.GetString ("fields").Split (',');
		string[] ballKits = PlayerPrefs.GetString ("balls").Split (',');
		string[] decorKits = PlayerPrefs.GetString ("decors").Split (',');

		string playerKit = playerKits [PlayerPrefs.GetInt ("p")];
		string fieldKit = fieldKits [PlayerPrefs.GetInt ("f")];
		string ballKit = ballKits [PlayerPrefs.GetInt ("b")];
		string decorKit = decorKits [PlayerPrefs.GetInt ("d")];

		ball.material.mainTexture = Resources.Load<Texture> ("balls/"+ ballKit);
		field.material.mainTexture = Resources.Load<Texture> ("fields/"+ fieldKit);
		// Multiplayer mode skips the player model.
		if (!multiplayerMode) {
			GameObject pl = Instantiate (Resources.Load<GameObject> ("players/" + playerKit));
			pl.transform.SetParent (transform, false);
		}
		GameObject decor = Instantiate (Resources.Load<GameObject> ("decors/" + decorKit));
		decor.transform.SetParent (decorContainer, false);

	}

	public void setPosition(Vector3 p){
		// Height is forced to ball level before re-aiming at the goal's ground point.
		p.y = 0.11f;
		transform.position = p;
		transform.LookAt (new Vector3 (goal.position.x, 0.11f, goal.position.z));
	}

	public Vector3 getPosition(){
		return transform.position;
	}
}

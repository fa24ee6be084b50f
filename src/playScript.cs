/*
 * Menu button whose click or mouse press loads the game scene.
 */
using UnityEngine;

public class playScript : menuScript {

	public void OnClick () {
		OnMouseDown ();
	}
	
	public void OnMouseDown()
	{
		Debug.Log("Starting Game...");
		Application.LoadLevel("game");
	}
}

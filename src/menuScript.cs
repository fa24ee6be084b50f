using UnityEngine;

/// <summary>
/// Menu button that pulses in size while hovered and loads the "game" scene.
/// </summary>
public class menuScript : MonoBehaviour {

	private float timer;
	private float size;
	private Vector3 scale;
	
	//menu variables
	public bool playAnimation;
	public bool isMenuLeft;
	public float speed = 4f;


	// Use this for initialization
	void Start () {
		playAnimation = false;
		isMenuLeft = false;
		scale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
		// This works because its the change in time so it falls out when it resets to zero
		if (playAnimation) {
			// With speed 4, wrapping at 2π covers whole sine cycles, so the pulse has no jump.
			timer = (timer + Time.deltaTime) % ((float)(2 * System.Math.PI));
			size = Mathf.Sin(timer * speed) * 0.2f;
			transform.localScale =  scale + new Vector3(1,1,0) * size;

			// After the pointer leaves, the pulse stops only near its resting size.
			if(isMenuLeft && size < 0.01 && size > -0.01){
				playAnimation = false;
			}
		}
	}
	
	void OnMouseEnter(){ 
		playAnimation = true;
		isMenuLeft = false;
	}
	
	public void StartGame(){
		
		Debug.Log("Starting Game...");
		Application.LoadLevel("game");
	}
	
	void OnMouseExit(){
		
		isMenuLeft = true;
	}
}

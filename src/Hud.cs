using UnityEngine;

#pragma warning disable 0618

/// <summary>
/// Holds references to HUD widgets only; Start and Update do nothing.
/// </summary>
public class Hud : MonoBehaviour
{
 
    public UnityEngine.UI.Text scoreText;
    public UnityEngine.UI.Text timeText;
    public UnityEngine.UI.Text movesText;
	public UnityEngine.UI.Image profilePic;
    // Use this for initialization
    void Start()
    {
      
    }

    // Update is called once per frame
    void Update()
    {

    }
}

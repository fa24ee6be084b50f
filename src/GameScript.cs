using UnityEngine;

/// <summary>
/// The game scene's controller, as far as the calendar uses it: the daily challenge and its prompt.
/// </summary>
public class GameScript : MonoBehaviour {

	public static GameScript instance;

	public enum GameState { gameSelect, playing }

	/// <summary>
	/// While shown, the calendar ignores its controls.
	/// </summary>
	public GameObject dailyChallengePrompt;
	public GameState calendarGameState = GameState.gameSelect;
	/// <summary>
	/// The number of the daily challenge in play, or -1 before one starts.
	/// </summary>
	public int challenge = -1;

	void Awake () {
		instance = this;
	}

	public void DailyChallenge (int number) {
		Debug.Log ("Starting Daily Challenge " + number + "...");
		challenge = number;
	}

	public void hideCalendarControl () {
		calendarScript.singleton.gameObject.SetActive (false);
	}
}

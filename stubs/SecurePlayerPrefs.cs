// Stand-in for SecurePlayerPrefs, a third-party helper over the engine's player prefs: it keeps the values for the run.
using System.Collections.Generic;

public static class SecurePlayerPrefs {
	static Dictionary<string, int> values = new Dictionary<string, int> ();

	/// <summary>
	/// The value, or 0 when unset.
	/// </summary>
	public static int GetInt (string key) {
		int value;
		values.TryGetValue (key, out value);
		return value;
	}

	public static void SetInt (string key, int value) { values [key] = value; }
}

/*
 * Drives the menu and game scenes that Host.Register builds, through Application.LoadLevel,
 * frames, messages and Host clicks, and then checks names, texts, alphas and sizes. Scene roots,
 * the calendar singleton, SecurePlayerPrefs and Tune's session count are static and outlive a
 * test, so the constructor clears what it can and the assembly attribute keeps tests from running
 * in parallel. Expectations follow the real current date through now. The calendar's save file is
 * read and written directly in its binary form to set up or check stored wins.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// The jobs, through the start's scenes as Application.LoadLevel builds them, driven as the host drives them.
/// </summary>
public class GameTests {
	/// <summary>
	/// xUnit builds a new instance for each test, so now is taken once per test and every date
	/// expectation uses it.
	/// </summary>
	DateTime now = DateTime.Now;

	public GameTests () {
		// Destroy ignores the keep flag that DontDestroyOnLoad sets, so objects an earlier test
		// kept across loads are cleared too, which LoadLevel alone would leave.
		foreach (var root in GameObject.roots.ToArray ()) UnityEngine.Object.Destroy (root);
		calendarScript.singleton = null;
		// A fresh temporary directory for each test keeps one test's calendar.dat from being read
		// by the next.
		Application.persistentDataPath = Directory.CreateTempSubdirectory ().FullName;
		Screen.height = 568;
		Host.Register ();
	}

	static GameObject find (string path) { return Host.Find (path); }

	static void click (string path) { Host.Click (find (path)); }

	static string text (string path) { return find (path).GetComponent<Text> ().text; }

	static calendarScript calendar { get { return find ("Calendar").GetComponent<calendarScript> (); } }

	static Transform grid { get { return find ("Calendar/Grid").transform; } }

	static void frames (float seconds, int count) {
		for (var i = 0; i < count; i++) Application.Frame (seconds);
	}

	/// <summary>
	/// Months count from 0 for the earliest month the calendar reaches; month 9 of 2016 gives 0 *
	/// 12 + 9 - 8 = 1. Each month takes two words of the file, at index*2 and index*2+1.
	/// </summary>
	static int monthIndex (DateTime month) { return (month.Year - 2016) * 12 + month.Month - 8; }

	string calendarFile { get { return Application.persistentDataPath + "/calendar.dat"; } }

	uint[] readFile () {
		var reader = new BinaryReader (new MemoryStream (File.ReadAllBytes (calendarFile)));
		return Enumerable.Range (0, reader.ReadInt32 ()).Select (i => reader.ReadUInt32 ()).ToArray ();
	}

	/// <summary>
	/// Writes zeros for every word up to the given month's pair and puts wins in the pair's first
	/// word; month index 1 with wins 7 writes count 4, then 0, 0, 7, 0.
	/// </summary>
	void writeFile (int monthIndex, uint wins) {
		var writer = new BinaryWriter (File.Create (calendarFile));
		writer.Write (monthIndex * 2 + 2);
		for (var i = 0; i <= monthIndex * 2 + 1; i++) writer.Write (i == monthIndex * 2 ? wins : 0u);
		writer.Close ();
	}

	[Fact]
	public void menuButtonPulsesWhileHoveredAndStopsNearRestAfterLeaving () {
		// While hovered, three 0.1 s frames push the scale past 1.1; after leaving, 200 frames of
		// 0.01 s give two seconds to settle near 1, and the scale must then stay exactly put.
		Application.LoadLevel ("menu");
		var menu = find ("Menu").transform;
		find ("Menu").SendMessage ("OnMouseEnter");
		frames (0.1f, 3);
		Assert.True (menu.localScale.x > 1.1f);
		find ("Menu").SendMessage ("OnMouseExit");
		frames (0.01f, 200);
		var rest = menu.localScale;
		Assert.InRange (rest.x, 0.99f, 1.01f);
		frames (0.1f, 3);
		Assert.Equal (rest, menu.localScale);
	}

	[Fact]
	public void menuAndPlayButtonsLoadTheGameScene () {
		foreach (var press in new Action [] { () => click ("Menu"), () => click ("Play"), () => find ("Play").SendMessage ("OnMouseDown") }) {
			Application.LoadLevel ("menu");
			press ();
			Assert.NotNull (find ("Game"));
			Assert.DoesNotContain (GameObject.roots, root => root.name == "Menu");
		}
	}

	[Fact]
	public void cameraIsPixelPerfectOnATallScreen () {
		Screen.height = 1136;
		Application.LoadLevel ("menu");
		Application.Frame (0.1f);
		Assert.Equal (284, find ("MainCamera").GetComponent<Camera> ().orthographicSize);
	}

	[Fact]
	public void sessionIsMeasuredAtStartAndOnEachResume () {
		// Tune.sessions is static and grows across tests, so only the change from its value here
		// is checked.
		var sessions = TuneSDK.Tune.sessions;
		Application.LoadLevel ("menu");
		Assert.Equal (sessions + 1, TuneSDK.Tune.sessions);
		Host.Run ("pause");
		Assert.Equal (sessions + 1, TuneSDK.Tune.sessions);
		Host.Run ("resume");
		Assert.Equal (sessions + 2, TuneSDK.Tune.sessions);
	}

	[Fact]
	public void calendarOpensOnThisMonthWithTodaySelected () {
		Application.LoadLevel ("game");
		var days = DateTime.DaysInMonth (now.Year, now.Month);
		Assert.Equal (now.ToString ("MMMM"), text ("Calendar/MonthHeader/Label"));
		Assert.Equal (now.ToString ("MMMM d"), text ("Calendar/Today"));
		Assert.Equal (days, grid.childCount);
		var first = grid.GetChild (0).localPosition;
		// The first cell's x is -240 plus 80 per weekday column, so a month starting on a
		// Wednesday, DayOfWeek 3, puts it at 0; the eighth cell sits in the same column, 52 lower.
		Assert.Equal (-240 + 80 * (int) new DateTime (now.Year, now.Month, 1).DayOfWeek, first.x);
		Assert.Equal (new Vector3 (first.x, first.y - 52, 0), grid.GetChild (7).localPosition);
		// Cells up to and including today have alpha 1 and later ones 0.25; with today the 10th,
		// indices 0 to 9 are 1.
		for (var i = 0; i < days; i++) Assert.Equal (i < now.Day ? 1f : 0.25f, grid.GetChild (i).GetComponent<Image> ().color.a);
		Assert.NotNull (find ("Calendar/Grid/" + (now.Day - 1) + "/Cursor"));
		Assert.Equal ("Play", text ("Calendar/PlayReplay/Label"));
		Assert.Equal ("" + days, text ("Calendar/DaysInMonth"));
		Assert.False (find ("Calendar/Right").GetComponent<Button> ().interactable);
	}

	[Fact]
	public void browsingMovesAMonthBetweenAugust2016AndThisMonth () {
		Application.LoadLevel ("game");
		var previous = now.AddMonths (-1);
		click ("Calendar/Left");
		Assert.Equal (previous.ToString (previous.Year == now.Year ? "MMMM" : "MMMM yy"), text ("Calendar/MonthHeader/Label"));
		Assert.Equal (DateTime.DaysInMonth (previous.Year, previous.Month), grid.childCount);
		click ("Calendar/Right");
		find ("Calendar").SendMessage ("onMonthNext");
		Assert.Equal (now.ToString ("MMMM"), text ("Calendar/MonthHeader/Label"));

		calendar.setChallengeDate (9, 1, 2016);
		click ("Calendar/Left");
		find ("Calendar").SendMessage ("onMonthPrev");
		// Two moves left from month index 1 stop at index 0, whose header reads August 16, and
		// Left then stops being interactable.
		Assert.Equal ("August 16", text ("Calendar/MonthHeader/Label"));
		Assert.False (find ("Calendar/Left").GetComponent<Button> ().interactable);

		find ("Game/Prompt").SetActive (true);
		click ("Calendar/Right");
		Assert.Equal ("August 16", text ("Calendar/MonthHeader/Label"));
		calendar.setChallengeDate (10, 1, 2016);
		// With the prompt still shown, Left after the jump to October is ignored like Right before
		// it, so the header stays October 16.
		click ("Calendar/Left");
		Assert.Equal ("October 16", text ("Calendar/MonthHeader/Label"));
	}

	[Fact]
	public void anEarlierDayCanBePickedAndALaterDayOfThisMonthCannot () {
		Application.LoadLevel ("game");
		find ("Calendar").SendMessage ("onDayItem", now.Day);
		Assert.Equal (now.ToString ("MMMM d"), text ("Calendar/Today"));
		click ("Calendar/Left");
		click ("Calendar/Grid/4");
		int month, day, year;
		calendar.getChallengeDate (out month, out day, out year);
		Assert.Equal (5, day);
		frames (0.5f, 1);
		Assert.Equal (0.75f, find ("Calendar/Grid/4/Cursor").GetComponent<Image> ().color.a);
	}

	[Fact]
	public void playStartsTheDailyChallengeOfTheSelectedDay () {
		Application.LoadLevel ("game");
		calendar.setChallengeDate (10, 5, 2016);
		find ("Game/Prompt").SetActive (true);
		click ("Calendar/PlayReplay");
		Assert.Equal (GameScript.GameState.gameSelect, GameScript.instance.calendarGameState);
		Assert.True (find ("Calendar").activeSelf);

		find ("Game/Prompt").SetActive (false);
		click ("Calendar/PlayReplay");
		// October 2016 has month index 2, so the expected number is 2 times 31 plus the zero-based
		// day 4, that is 66.
		Assert.Equal (2 * 31 + 4, GameScript.instance.challenge);
		Assert.Equal (GameScript.GameState.playing, GameScript.instance.calendarGameState);
		Assert.False (find ("Calendar").activeSelf);
		var cursor = find ("Calendar/Grid/4/Cursor").GetComponent<Image> ();
		frames (0.5f, 1);
		Assert.Equal (1f, cursor.color.a);
	}

	[Fact]
	public void aWinIsCrownedCountedAndKeptInTheFile () {
		SecurePlayerPrefs.SetInt ("MyFirstDailyChallenge", 0);
		Application.LoadLevel ("game");
		find ("Calendar").SendMessage ("onDidWinChallenge");
		Assert.Equal ("CurrentDayCrown(Clone)", grid.GetChild (now.Day - 1).gameObject.name);
		Assert.Equal ("Replay", text ("Calendar/PlayReplay/Label"));
		Assert.Equal ("1", text ("Calendar/Wins"));
		Assert.Equal (3, SecurePlayerPrefs.GetInt ("MyFirstDailyChallenge"));

		click ("Calendar/Left");
		click ("Calendar/Grid/4");
		find ("Calendar").SendMessage ("onDidWinChallenge");
		Assert.Equal ("PastDayCrown(Clone)", grid.GetChild (4).gameObject.name);
		Assert.Equal ("1", text ("Calendar/Wins"));
		var flags = readFile ();
		// Today's win is bit Day-1 of its month's first word; the earlier day's win is bit 4 of
		// the previous month's second word.
		Assert.Equal (1u << (now.Day - 1), flags [monthIndex (now) * 2]);
		Assert.Equal (1u << 4, flags [monthIndex (now.AddMonths (-1)) * 2 + 1]);

		// Destroying the calendar and clearing the singleton makes the next load build a new
		// calendar that knows the wins only from the file.
		UnityEngine.Object.Destroy (find ("Calendar"));
		calendarScript.singleton = null;
		Application.LoadLevel ("game");
		Assert.Equal ("CurrentDayCrown(Clone)", grid.GetChild (now.Day - 1).gameObject.name);
		Assert.Equal ("1", text ("Calendar/Wins"));
	}

	[Fact]
	public void winningStarsSitOnTheSelectedDayForASecond () {
		Application.LoadLevel ("game");
		var today = grid.GetChild (now.Day - 1);
		var children = today.childCount;
		find ("Calendar").SendMessage ("showWinningStars");
		Assert.Equal ("Prefabs/stars(Clone)", today.GetChild (children).gameObject.name);
		// Nine frames of 0.1 s reach 0.9 s and the stars remain; the tenth reaches 1 s, within
		// Frame's 1e-4 tolerance for a delayed Destroy, and removes them.
		frames (0.1f, 9);
		Assert.Equal (children + 1, today.childCount);
		frames (0.1f, 1);
		Assert.Equal (children, today.childCount);
	}

	[Fact]
	public void challengeDateMovesTheCalendarAndReadsBack () {
		Application.LoadLevel ("game");
		calendar.setChallengeDate (2, 29, 2020);
		Assert.Equal ("February 20", text ("Calendar/MonthHeader/Label"));
		Assert.Equal ("February 29", text ("Calendar/Today"));
		Assert.Equal (29, grid.childCount);
		int month, day, year;
		calendar.getChallengeDate (out month, out day, out year);
		Assert.Equal (new [] { 2, 29, 2020 }, new [] { month, day, year });
	}

	[Fact]
	public void reloadingTheGameSceneKeepsTheFirstCalendar () {
		Application.LoadLevel ("game");
		var first = find ("Calendar");
		Application.LoadLevel ("game");
		Assert.Same (first, GameObject.roots.Single (root => root.name == "Calendar"));
		Assert.Same (first.GetComponent<calendarScript> (), calendarScript.singleton);
		click ("Calendar/Left");
		Assert.Equal (DateTime.DaysInMonth (now.AddMonths (-1).Year, now.AddMonths (-1).Month), grid.childCount);
	}

	[Fact]
	public void progressBarAndHousesFollowTheWinsInTheMonth () {
		Application.LoadLevel ("game");
		foreach (var (wins, width, lit) in new [] { (0, 0f, 0), (10, 108f, 1), (20, 265f, 2), (30, 517f, 3) }) {
			// (1u << wins) - 1 sets the lowest wins bits: 10 wins give bits 0 to 9 and 0 wins give
			// none, each bit a day won in month index 1.
			writeFile (1, (1u << wins) - 1);
			calendar.setChallengeDate (9, 1, 2016);
			Assert.Equal ("" + wins, text ("Calendar/Wins"));
			Assert.Equal (width, find ("Calendar/ProgressBar").GetComponent<RectTransform> ().rect.width);
			Assert.Equal (lit, new [] { "House1", "House2", "House3" }.Count (house => find ("Calendar/" + house).GetComponent<Image> ().color.r == 1));
		}
	}

	[Fact]
	public void aDamagedOrShortFileGivesEmptyDataWrittenBackWhole () {
		// Each byte array is a damaged or too-short file; either way the load must replace it with
		// zeros for every month up to now's and show no wins.
		foreach (var bytes in new [] { new byte [] { 255, 255, 0, 0, 1, 0, 0, 0 }, new byte [] { 1, 0 } }) {
			File.WriteAllBytes (calendarFile, bytes);
			calendarScript.singleton = null;
			Application.LoadLevel ("game");
			Assert.Equal (new uint [monthIndex (now) * 2 + 2], readFile ());
			Assert.Equal ("0", text ("Calendar/Wins"));
			UnityEngine.Object.Destroy (find ("Calendar"));
		}
	}

	[Fact]
	public void aMonthOfAnEarlierYearIsAllPast () {
		var month = now.AddYears (-1);
		writeFile (monthIndex (month), (1u << 1) | (1u << 19));
		Application.LoadLevel ("game");
		calendar.setChallengeDate (month.Month, 1, month.Year);
		Assert.Equal ("DayCrown(Clone)", grid.GetChild (1).gameObject.name);
		Assert.Equal ("DayCrown(Clone)", grid.GetChild (19).gameObject.name);
		for (var i = 0; i < grid.childCount; i++) {
			Assert.Equal (1f, grid.GetChild (i).GetComponent<Image> ().color.a);
			Assert.DoesNotContain ("Current", grid.GetChild (i).gameObject.name);
		}
		Assert.Equal ("2", text ("Calendar/Wins"));
	}
}

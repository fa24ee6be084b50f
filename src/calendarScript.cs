/*
 * Shows a month-by-month calendar of daily challenges, starting in August 2016, and records which
 * days were won. Wins live in calendarData.flags as two 32-bit masks per month, with bit j
 * standing for day j+1: the even entry holds wins made on the day itself and the odd entry holds
 * wins made on a later day. Save and Load persist these masks in calendar.dat. createData finds
 * the index of currentMonth and pads the list, then layoutMonth rebuilds the day cells, cursor,
 * labels and progress bar from the masks. Day clicks, the month arrows and onDidWinChallenge
 * change the selection or the data and then call layoutMonth again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Globalization;
using DG.Tweening;
using System.IO;

public class calendarScript : MonoBehaviour {

	public GameObject calendarObject;
	public GameObject currentDayCrown;
	public GameObject currentDayItem;
	public GameObject pastDayCrown;
	public GameObject dayCrown;
	public GameObject dayItem;
	public GameObject monthHeader;
	public Image tinyCrown;
	public Text todaysHeader;
	public Text castleDaysInMonth;

	public Text playRePlay;
	public Button playReplayButton;

	public GameObject cursor;

	public GameObject progressBar;
	public GameObject house_01;
	public GameObject house_02;
	public GameObject house_03;

	/// <summary>
	/// First day of the displayed month; every other date in this class is built from it.
	/// </summary>
	private DateTime currentMonth;
	/// <summary>
	/// Time taken at startup or at the last layout, compared with DateTime.Now to notice that a new
	/// month has begun.
	/// </summary>
	private DateTime now;
	/// <summary>
	/// Months since August 2016, so the displayed month's masks are flags[index * 2] and
	/// flags[index * 2 + 1]; for example, October 2016 has index 2.
	/// </summary>
	private int currentMonthIndex;
	private int firstDayOfMonth;
	private int nWeeksInMonth;
	private int nDaysInMonth;
	/// <summary>
	/// Zero-based selected day, used as the bit number in the masks and as the index into days.
	/// </summary>
	private int currentDayIndex = -1;
    /// <summary>
    /// Number of days in the displayed month that are set in either mask; it drives the progress
    /// bar.
    /// </summary>
    private int winsInMonth;

	private float headerHeight = 100;
	private float overallHeight = 430;
	private float daysHeight;
	private float weeksHeight;

	public DateTime weekZeroDate = new DateTime(2016, 7, 31); // week line number zero
	public DateTime dayZeroDate = new DateTime(2016, 8, 1);   // first entry in flags
	
	/// <summary>
	/// One cell per day of the displayed month, in order, so days[k] is day k+1.
	/// </summary>
	private List<GameObject> days = new List<GameObject>();

	public Button left;
	public Button right;

	public static calendarScript singleton;

	private CalendarData calendarData;

	/// <summary>
	/// Keeps the first instance alive across scene loads and destroys any later copy, so singleton
	/// always refers to the surviving calendar.
	/// </summary>
	void Awake(){
		//if is is null, set it to this.
		//else, the singleton is not this and destroy this.
		if (singleton == null) {
			singleton = this;
			DontDestroyOnLoad (gameObject);
		} else if (singleton != this) {
			Destroy (gameObject);
		}
	}
	

	/// <summary>
	/// Builds the calendar only if no data has been loaded yet, selecting today in the current
	/// month.
	/// </summary>
	void Start () {
		if (calendarData == null) {

			now = DateTime.Now;
			currentMonth = new DateTime (now.Year, now.Month, 1);
			currentDayIndex = now.Day - 1;

			createData ();
			layoutMonth (currentMonth);
		}
	}

	public void ReStart(){
		layoutMonth (currentMonth);
	}
	    
    public Text calendarProgressStarLabel;
    
    /// <summary>
    /// Gives the play button a short punch-scale pulse whenever the calendar is laid out again.
    /// </summary>
    private void highlightPlayButton() {
        playReplayButton.gameObject.transform.DOPunchScale(new Vector3(.04f, .04f, 0), .25f, 10, 1).OnComplete(() => {});
    }
   
    /// <summary>
    /// Counts the months from August 2016 through currentMonth, inclusive. Example: for October
    /// 2016 the loop steps October to September (2), then September to August (3), and stops at
    /// August, so totalMonths is 3 and currentMonthIndex is 2. Data is then reloaded from disk.
    /// </summary>
    private void createData() {
        int totalMonths = 1;
        var recordDate = currentMonth;
        var done = false;
        
        while (!done) {
            if (recordDate.Year > 2016 || (recordDate.Year == 2016 && recordDate.Month > 8)) {
                totalMonths++;
                if (recordDate.Month < 2) recordDate = new DateTime(recordDate.Year - 1, 12, 1);
                else recordDate = new DateTime(recordDate.Year, recordDate.Month - 1, 1);
            } else done = true;
        }
        
        calendarData = Load();
        currentMonthIndex = totalMonths - 1;
        
        // Pads with zero masks so that both entries exist for every month up to currentMonth, then
        // writes the padded list back out.
        for (var i = calendarData.flags.Count; i < totalMonths * 2; i++) {
            calendarData.flags.Add(0);
        }
        
        Save();
    }
    
    /// <summary>
    /// Returns 0 when the month starts on Sunday, and 1 when there is no earlier month or the index
    /// is past the data. Otherwise it counts the days in the previous month's last partial week
    /// that have no win in either mask.
    /// </summary>
    private int lastWeekOfPreviousAllFilledIn(int currentMonthIndex, DateTime currentMonth, int firstDayOfWeek) {
        
        if (firstDayOfWeek == 0) return 0;
        
        if (currentMonthIndex >= calendarData.flags.Count / 2) {
            return 1;
        }
        
        currentMonthIndex = currentMonthIndex - 1;
        
        if (currentMonthIndex < 0) {
            return 1;
        }
        
        var data = calendarData.flags[currentMonthIndex * 2];
        
        data = data | calendarData.flags[currentMonthIndex * 2 + 1];
           
        if (currentMonth.Month == 1) currentMonth = new DateTime(currentMonth.Year - 1, 12, 1);
        else currentMonth = new DateTime(currentMonth.Year, currentMonth.Month - 1, 1);
        
        var nDaysInMonth = DateTime.DaysInMonth(currentMonth.Year, currentMonth.Month);
        
        int total = 0;
        
        // The loop runs firstDayOfWeek times, testing the last days first. Example: a month
        // starting on Wednesday (3) after a 31-day month tests bits 30, 29 and 28, which are days
        // 31, 30 and 29.
        for(var i = firstDayOfWeek - 1; i >= 0; i--) {
            if ((data & (1 << --nDaysInMonth)) == 0) {
                total = total + 1;
            }
        }
        
        return total;
    }
    
    /// <summary>
    /// Does the same as the previous-month check, but for the first firstDayOfWeek days of the next
    /// month, testing bits 0 upward. It returns 1 when the next month has no data.
    /// </summary>
    private int firstWeekOfNextAllFilledIn(int currentMonthIndex, DateTime currentMonth, int firstDayOfWeek) {
        
        if (firstDayOfWeek == 0) return 0;
        
        currentMonthIndex++;
        
        if (currentMonthIndex >= calendarData.flags.Count / 2) {
            return 1;
        }
        
        var data = calendarData.flags[currentMonthIndex * 2];
        
        data = data | calendarData.flags[currentMonthIndex * 2 + 1];
        
        int total = 0;
        
        for(var i = 0; i < firstDayOfWeek; i++) {
            if ((data & (1 << i)) == 0) {
                total = total + 1;
            }
        }
        
        return total;
    }

	/// <summary>
	/// Destroys and rebuilds every day cell for the given month, then sets the labels, the arrow
	/// buttons, the cursor and the progress bar.
	/// </summary>
	private void layoutMonth(DateTime currentMonth, bool justWon = false) {
        
        // If the month has changed since now was taken, the view jumps to the new month and
        // createData extends the flags list before any masks are read.
        if (DateTime.Now.Month != now.Month) {
            now = DateTime.Now;
            this.currentMonth = currentMonth = new DateTime(now.Year, now.Month, 1);
            currentDayIndex = now.Day - 1;
            createData ();
        }
        
        highlightPlayButton();
        
        RectTransform rectTransform = calendarObject.GetComponentInChildren<RectTransform>();
		Text monthLabel = monthHeader.GetComponentInChildren<Text>();

		// The year is shown only for months outside the current year, as "MMMM yy".
		if (currentMonth.Year ==  now.Year) {
			monthLabel.text = currentMonth.ToString ("MMMM");
		} else {
			monthLabel.text = currentMonth.ToString ("MMMM yy");
		}

		now = DateTime.Now;

		firstDayOfMonth = (int)currentMonth.DayOfWeek;

		nDaysInMonth = System.DateTime.DaysInMonth (currentMonth.Year, currentMonth.Month);
		// Keeps the selection inside the month, for example day index 30 becomes 27 when moving to
		// a 28-day February.
		if (currentDayIndex >= nDaysInMonth) {
			currentDayIndex = nDaysInMonth - 1;
		}

		// In the current month, a selection after today is pulled back to today.
		if (now.Month == currentMonth.Month && now.Year == currentMonth.Year && currentDayIndex >= now.Day) {
			currentDayIndex = now.Day - 1;
		}

		nWeeksInMonth = weeksInMonth (currentMonth);
		weeksHeight = 52;


		var currentMonthday = new DateTime(currentMonth.Year, currentMonth.Month, currentDayIndex + 1);

		todaysHeader.text = currentMonthday.ToString ("MMMM d");
        
        // The tiny crown and the Replay label show when either mask has the selected day's bit
        // set.
        if (currentMonthIndex < calendarData.flags.Count) {
            tinyCrown.enabled = ((calendarData.flags[currentMonthIndex * 2] & (1 << currentDayIndex)) != 0);
		    tinyCrown.enabled = tinyCrown.enabled || (calendarData.flags[currentMonthIndex * 2 + 1] & (1 << currentDayIndex)) != 0;
        } else {
            tinyCrown.enabled = false;
        }

		if (tinyCrown.enabled) {
			playRePlay.text = "Replay";
		} else {
			playRePlay.text = "Play";
		}
        
		castleDaysInMonth.text = "" + nDaysInMonth;

		var day = now.Day - 1;

		// Columns sit 80 units apart, from -240 (Sunday) to 240 (Saturday). Example: a month
		// starting on Tuesday (2) places day 1 at -80.
		float offset = -240 + firstDayOfMonth * 80;
        
		float yPosition = 9;

		var calendarRect = rectTransform.rect;

		// Tall layouts, with a height-to-width ratio above 1.4, start the grid lower down the
		// screen.
		if (calendarRect.height / calendarRect.width > 1.4) {
			yPosition = 50;
		}
        
        UInt32 monthData;
        UInt32 monthDataExtension;
        
        if (currentMonthIndex < calendarData.flags.Count) {
            monthData = calendarData.flags[currentMonthIndex * 2];
            monthDataExtension = calendarData.flags[currentMonthIndex * 2 + 1];
        } else {
            monthData = 0;
            monthDataExtension = 0;
        }
        
        // The cursor is moved off its old cell first, because destroying that cell below would
        // also destroy the cursor as its child.
        cursor.transform.SetParent (calendarObject.transform);
        
        foreach (GameObject child in days) {
			Destroy (child.gameObject);
		}

		// Forward navigation stops at the current month, and back navigation stops at August 2016.
		if (currentMonth.Month >= now.Month && currentMonth.Year >= now.Year) {
			right.interactable = false;
		} else {
			right.interactable = true;
		}

		if (currentMonth.Month <= 8 && currentMonth.Year <= 2016) {
			left.interactable = false;
		} else {
			left.interactable = true;
		}

		days = new List<GameObject> ();
        
        winsInMonth = 0;

		int thisWeek = 0;
        int weekOfCurrentDayIndex = -1;
        int lastWeekOfMonthWithDataForCurrent = 1;
        int firstWeekOfMonthWithDataForCurrent = 0;
        
		// Each listener captures dayIndex, a fresh copy for every pass, rather than the shared
		// loop variable j, which would hold nDaysInMonth by the time a click happens. thisWeek
		// counts cells without a win in the current row.
		for (var j = 0; j < nDaysInMonth; j++) {

            //closure fix
            int dayIndex = j;
            GameObject item;

            // Days before today, or every day of an earlier month, show a same-day crown, a
            // later-win crown or a plain clickable day number.
            if (j < day || currentMonth < new DateTime (now.Year, now.Month, 1)) { // prevDays
                
                if ((monthData & (1 << j)) != 0) {
                    winsInMonth++;
                    days.Add (item = Instantiate (dayCrown));
                    Button crownClick = item.GetComponentInChildren<Button> ();
                    crownClick.onClick.AddListener (delegate { onDayCrown (dayIndex); });
                } else if ((monthDataExtension & (1  << j)) != 0) {
                    winsInMonth++;
                    days.Add (item = Instantiate (pastDayCrown));
                    Button crownClick = item.GetComponentInChildren<Button> ();
                    crownClick.onClick.AddListener (delegate { onDayCrown (dayIndex); });
                }
                else {
                    thisWeek++;
                    item = Instantiate(dayItem);
                    days.Add(item);
                    
                    Text dayHeader = item.GetComponentsInChildren<Text>()[0];
                    dayHeader.text = "" + (j + 1);
                    
                    Button dayClick = item.GetComponentInChildren<Button>();
                    dayClick.onClick.AddListener (delegate { onDayItem (dayIndex); });
                }
			} else if (j == day && currentMonth.Month == now.Month && currentMonth.Year == now.Year) {
                if ((monthData & (1 << j)) != 0) {
                    winsInMonth++;
                    days.Add (item = Instantiate (currentDayCrown));
                    Button crownClick = item.GetComponentInChildren<Button> ();
                    crownClick.onClick.AddListener (delegate { onCurrentDayCrown (dayIndex); });
                } else if ((monthDataExtension & (1 << j)) != 0) {
                    winsInMonth++;
                    days.Add (item = Instantiate (pastDayCrown));
                    Button crownClick = item.GetComponentInChildren<Button> ();
                    crownClick.onClick.AddListener (delegate { onDayCrown (dayIndex); });
                }
                else {
					
                    thisWeek++;
                    item = Instantiate(currentDayItem);
                    days.Add(item);
                    
                    Text dayHeader = item.GetComponentsInChildren<Text>()[0];
                    dayHeader.text = "" + (j + 1);
                    
                    Button dayClick = item.GetComponentInChildren<Button>();
                    dayClick.onClick.AddListener (delegate { onCurrentDayItem (dayIndex); });
                }
			} else {
                thisWeek++;
				item = Instantiate(dayItem);
				days.Add(item);
		
				Text dayHeader = item.GetComponentsInChildren<Text>()[0];
				dayHeader.text = "" + (j + 1);
                
				Button dayClick = item.GetComponentInChildren<Button>();
                
                dayClick.onClick.AddListener (delegate { onDayItem (dayIndex); });
                
                dayClick.image.DOFade (0.25f, 0f);
			}
            
            item.transform.SetParent (calendarObject.transform);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = new Vector3 (offset, yPosition, 0);

			offset = offset + 80;

			// After the Saturday column, the next cell wraps to a new row 52 units lower.
			if (offset > 240) {
				offset = -240;
				yPosition = yPosition - weeksHeight;
                // A row that ends within six days after the selected day is the selected day's
                // row. The previous-month check runs only while still in the first row.
                if (j >= currentDayIndex && j <= currentDayIndex + 6) {
                    weekOfCurrentDayIndex = thisWeek;
                    if (lastWeekOfMonthWithDataForCurrent == 1) firstWeekOfMonthWithDataForCurrent = lastWeekOfPreviousAllFilledIn(currentMonthIndex, currentMonth, firstDayOfMonth);
                }
                lastWeekOfMonthWithDataForCurrent = lastWeekOfMonthWithDataForCurrent + 1;
				thisWeek = 0;
			} 

        }
        
        // If the selection falls in the last, unfinished row, that row's count is used and the
        // next month is checked instead.
        if (weekOfCurrentDayIndex < 0) {
            weekOfCurrentDayIndex = thisWeek;
            firstWeekOfMonthWithDataForCurrent = firstWeekOfNextAllFilledIn(currentMonthIndex, currentMonth, firstDayOfMonth);
        }
        
        // Attaches the cursor to the selected day's cell, slightly in front of it.
        cursor.transform.SetParent (days [currentDayIndex].transform);
        cursor.transform.localPosition = new Vector3(0.0f, 0.0f, -1);
        
        cursor.transform.DOScale (new Vector3 (1.0f, 1.0f, 0.0f), 0);
        
        var image = cursor.gameObject.GetComponentInChildren<Image> ();
        
        // Stops the previous pulse loop before a new one starts, so loops do not pile up on the
        // same image.
        image.DOKill(false);
        
        image.DOFade (1.0f, 0.0f);
        
		Sequence sequence = DOTween.Sequence ();
        
		// Endless pulse that fades to 0.5 alpha over one second and back to full over one second.
		sequence.SetTarget (image).SetLoops (-1).Append(image.DOFade (0.5f, 1.0f)).Append(image.DOFade (1.0f, 1.0f));

		rectTransform = progressBar.GetComponentInChildren<RectTransform>();
		var barRect = rectTransform.rect;

		var grey = new Color32(80, 90, 100, 255);
		var white = new Color32(255, 255, 255, 255);

		        
		// Maps wins onto the bar in three segments. Example: 15 wins gives (15-10)/(20-10) *
		// (265-108) + 108 = 186.5. Each house turns white as its threshold is reached: 10 wins, 20
		// wins, then every day of the month.
		if (winsInMonth < 10)
		{
			barRect.width = calcRelative(winsInMonth, 0f, 10f, 0f, 108f);
			house_01.GetComponent<Image>().color = grey;
			house_02.GetComponent<Image>().color = grey;
			house_03.GetComponent<Image>().color = grey;
		}
		else if (winsInMonth < 20)
		{
			barRect.width = calcRelative(winsInMonth, 10f, 20f, 108f, 265f);
			house_01.GetComponent<Image>().color = white;
			house_02.GetComponent<Image>().color = grey;
			house_03.GetComponent<Image>().color = grey;
		}
		else if (winsInMonth < nDaysInMonth)
		{
			barRect.width = calcRelative(winsInMonth, 20f, nDaysInMonth, 265f, 517f);
			house_01.GetComponent<Image>().color = white;
			house_02.GetComponent<Image>().color = white;
			house_03.GetComponent<Image>().color = grey;
		}
		else
		{
			barRect.width = 517f;
			house_01.GetComponent<Image>().color = white;
			house_02.GetComponent<Image>().color = white;
			house_03.GetComponent<Image>().color = white;
		}
        
		// Rect is a struct, so barRect is a copy; only this sizeDelta assignment resizes the bar.
		rectTransform.sizeDelta = new Vector2(barRect.width,rectTransform.rect.height);

        calendarProgressStarLabel.text = "" + winsInMonth;
        
        
	}

	/// <summary>
	/// Linear remap from one range onto another; for example, val 5 in 0..10 onto 0..108 gives 54.
	/// It divides by zero if oldMax equals oldMin.
	/// </summary>
	private float calcRelative(float val, float oldMin, float oldMax, float newMin, float newMax)
	{
		return ((val - oldMin) / (oldMax - oldMin)) * (newMax - newMin) + newMin;
	}

	void Update () {

	}

	/// <summary>
	/// Counts the en-US calendar weeks touched by the month, from the week of day 1 to the week of
	/// its last day. It reads nDaysInMonth, so that field must already be set for this month.
	/// </summary>
	private int weeksInMonth(DateTime currentMonth){
		CultureInfo ci = new CultureInfo("en-US");
		System.Globalization.Calendar calendar = ci.Calendar;
		CalendarWeekRule cwr = ci.DateTimeFormat.CalendarWeekRule;
		DayOfWeek fdow = ci.DateTimeFormat.FirstDayOfWeek;
		int firstWeek = calendar.GetWeekOfYear(currentMonth, cwr, fdow);

		currentMonth = new DateTime(currentMonth.Year, currentMonth.Month, nDaysInMonth);
		int lastWeek = calendar.GetWeekOfYear(currentMonth, cwr, fdow);
		nWeeksInMonth = lastWeek - firstWeek + 1;
		return nWeeksInMonth;
	}

    /// <summary>
    /// Ignored while the daily challenge prompt is open. Otherwise it stops the cursor pulse,
    /// starts the selected day's challenge and hides the calendar.
    /// </summary>
    public void onPlayRePlay()
    {
        if(GameScript.instance.dailyChallengePrompt.activeSelf) { return; }
        
        var image = cursor.gameObject.GetComponentInChildren<Image> ();
        
        image.DOKill(false);
        
        // Challenge number is monthIndex * 31 + dayIndex, so each day gets its own number; for
        // example, month index 2, day 5 gives 66.
        GameScript.instance.DailyChallenge(currentMonthIndex * 31 + currentDayIndex); // play or replay
        
        if (GameScript.instance.calendarGameState == GameScript.GameState.gameSelect)
            GameScript.instance.calendarGameState = GameScript.GameState.playing;
        
		GameScript.instance.hideCalendarControl();
    }
    
    /// <summary>
    /// The crown and day handlers select the clicked day and redraw the month.
    /// </summary>
    public void onCurrentDayCrown(int index) {
        currentDayIndex = index;
        layoutMonth(currentMonth);
    }
    
    public void onCurrentDayItem(int index) {
        currentDayIndex = index;
        layoutMonth(currentMonth);
    }
    
    public void onDayCrown(int index) {
        currentDayIndex = index;
        layoutMonth(currentMonth);
    }
    
    /// <summary>
    /// Rejects any day after today, including every day of a later month.
    /// </summary>
    public void onDayItem(int index) {
        if (currentMonth.Year > now.Year) return;
        
        if (currentMonth.Year == now.Year) {
            if (currentMonth.Month > now.Month) return;
            if (currentMonth.Month == now.Month && index >= now.Day) return;
        }
        
        currentDayIndex = index;
        layoutMonth(currentMonth);
    }

	/// <summary>
	/// Sets the selected day's bit in the same-day mask if the selected day is today, and in the
	/// later-win mask otherwise. oldFlag records whether that bit was already set.
	/// </summary>
	public void onDidWinChallenge()
	{
        uint oldFlag;
        
        var currentMonthday = new DateTime(currentMonth.Year, currentMonth.Month, currentDayIndex + 1);
        
        if (currentMonth.Month == now.Month && currentMonthday.Day == now.Day && currentMonth.Year == now.Year) {
            oldFlag = calendarData.flags[currentMonthIndex * 2] & (uint) (1 << currentDayIndex);
            calendarData.flags[currentMonthIndex * 2] |= (uint) (1 << currentDayIndex);
        } else {
            oldFlag = calendarData.flags[currentMonthIndex * 2 + 1] & (uint) (1 << currentDayIndex);
            calendarData.flags[currentMonthIndex * 2 + 1] |= (uint) (1 << currentDayIndex);
        }
        
        // On a day's first win, the MyFirstDailyChallenge preference is set to 3 unless it already
        // holds 3.
        if (oldFlag == 0 && SecurePlayerPrefs.GetInt("MyFirstDailyChallenge") != 3) {
            SecurePlayerPrefs.SetInt("MyFirstDailyChallenge", 3);
        }
        
        Save();
        
        layoutMonth (currentMonth, oldFlag != 0);
    }

	/// <summary>
	/// Steps back one month, wrapping January to December of the previous year, and keeps
	/// currentMonthIndex in step.
	/// </summary>
	public void onMonthPrev()
	{
        if(GameScript.instance.dailyChallengePrompt.activeSelf) { return; }

		if (currentMonth.Month == 8 && currentMonth.Year == 2016) {
			return;
		}
		
		if (currentMonth.Month < 2) currentMonth = new DateTime (currentMonth.Year - 1, 12, 1);
		else currentMonth = new DateTime (currentMonth.Year, currentMonth.Month - 1, 1);
        currentMonthIndex--;
		layoutMonth (currentMonth);
	}

	/// <summary>
	/// Steps forward one month, wrapping December to January, but never past the current month.
	/// </summary>
	public void onMonthNext()
	{
        if(GameScript.instance.dailyChallengePrompt.activeSelf) { return; }
        
		if (currentMonth.Month >= now.Month && currentMonth.Year >= now.Year) {
			return;
		}

		if (currentMonth.Month > 11) currentMonth = new DateTime (currentMonth.Year + 1, 1, 1);
		else currentMonth = new DateTime (currentMonth.Year, currentMonth.Month + 1, 1);
        currentMonthIndex++;
		layoutMonth (currentMonth);
	}
    
    /// <summary>
    /// Holds the list of monthly win masks, two entries per month.
    /// </summary>
    [Serializable]
    class CalendarData {
        public List<UInt32> flags;
        
        public CalendarData() {
            flags = new List<UInt32>();
        }
    }
    
    /// <summary>
    /// Writes an Int32 count followed by that many UInt32 masks, replacing any existing file.
    /// </summary>
    public void Save() {
        FileStream file = File.Create(Application.persistentDataPath + "/calendar.dat");
        BinaryWriter writer = new BinaryWriter(file);
        writer.Write(calendarData.flags.Count);
        foreach (UInt32 flag in calendarData.flags) {
            writer.Write(flag);
        }
        writer.Flush();
        file.Close();
    }
    
    /// <summary>
    /// Returns empty data when the file is missing, unreadable or holds an invalid count;
    /// createData then pads it with zeros.
    /// </summary>
    CalendarData Load() {
        if (File.Exists(Application.persistentDataPath + "/calendar.dat")) {
            try {
                FileStream file = File.Open(Application.persistentDataPath + "/calendar.dat", FileMode.Open);
                try {
                    BinaryReader reader = new BinaryReader(file);
                    int count = reader.ReadInt32();
                    // Accepts the count only if that many 4-byte values fit after the 4-byte
                    // header.
                    if (count >= 0 && count <= (file.Length - 4) / 4) {
                        CalendarData data = new CalendarData();
                        for (var i = 0; i < count; i++) {
                            data.flags.Add(reader.ReadUInt32());
                        }
                        return data;
                    }
                } finally {
                    file.Close();
                }
            } catch (Exception) { } // fall through
        }
        
        return new CalendarData();
    }
    
    /// <summary>
    /// Returns the selected date with a one-based day.
    /// </summary>
    public void getChallengeDate(out int month, out int day, out int year) {
        month = currentMonth.Month;
        day = currentDayIndex + 1;
        year = currentMonth.Year;
    }
    
    /// <summary>
    /// Jumps to the given date. createData reloads the masks from disk and recomputes
    /// currentMonthIndex for that month.
    /// </summary>
    public void setChallengeDate(int month, int day, int year) {
        now = DateTime.Now;

        currentMonth = new DateTime(year, month, 1);
        currentDayIndex = day - 1;

		createData ();
		layoutMonth (currentMonth);
    }
    
    /// <summary>
    /// Places the stars prefab on the selected day's cell for one second.
    /// </summary>
    public void showWinningStars() {
        GameObject stars = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/stars")) as GameObject;
        
        stars.transform.SetParent(days[currentDayIndex].transform);
        stars.transform.localScale = Vector3.one;
        stars.transform.localPosition = new Vector3(0.0f, 0.0f, -1);
        
        Destroy (stars, 1);
    } // showWinningStars()
}

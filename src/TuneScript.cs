using UnityEngine;

/// <summary>
/// Sessions are measured at start and on every resume.
/// </summary>
public class TuneScript : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        // Initialize first with the pre-implanted constants
        TuneSDK.Tune.Init("YOUR_ADVERTISER_ID", "YOUR_CONVERSION_KEY");      

        // We can also measure a session to get install & update counts.
        TuneSDK.Tune.MeasureSession();
    }

    void OnApplicationPause(bool pauseStatus) {
        // Unity passes false when the app resumes, so each return from the background is measured
        // as a session.
        if (!pauseStatus)
        {
            // We can also measure a session to get install & update counts.
            TuneSDK.Tune.MeasureSession();
        }
    }
}

// Stand-in for the Tune SDK (TuneSDK.Tune), an ad-measurement service that is not rebuilt: it logs what it is asked
// and counts the sessions measured. Nothing goes over the network.
using UnityEngine;

namespace TuneSDK {
	public static class Tune {
		public static int sessions;

		public static void Init (string advertiserId, string conversionKey) {
			Debug.Log ("Tune: init for advertiser " + advertiserId);
		}

		public static void MeasureSession () {
			sessions++;
			Debug.Log ("Tune: session " + sessions + " measured");
		}
	}
}

/*
 * Opens a prefilled feedback email and decides whether to send the user to the store's review
 * page. Unless forced, OnRateApp asks only when at least a day has passed since the stored last
 * review time, and only up to five requests.
 */
using UnityEngine;

public static class Promote {
	public static void OnSendEmail() {
		string emailTo = "feedback@studio.example";
		string subject = SingletonMonoBehavior<Translation>.instance.Get("PROMOTE_EMAIL_SUBJECT");
		string body = string.Format(SingletonMonoBehavior<Translation>.instance.Get("PROMOTE_EMAIL_BODY"), 
			Application.version, 
			SystemInfo.operatingSystem,
			SystemInfo.deviceName + "/" + SystemInfo.deviceModel);
		// The subject and body are URI-escaped so that spaces, line breaks and '&' in the
		// translated text do not break the mailto query.
		var mailto = string.Format("mailto:{0}?subject={1}&body={2}", emailTo, System.Uri.EscapeDataString(subject), System.Uri.EscapeDataString(body));

		Application.OpenURL(mailto);
	}

	public static void OnEnterReviewFunnel(ModalCallback cb) {
		SingletonMonoBehavior<ModalManager>.instance.ShowModal(ModalType.REVIEW_FUNNEL, cb, null);
	}

	public static void OnRateApp(bool forced) {
		long timeNow    = TimeUtils.GetUnixTime();
		long timeInstall= DB.GetPref<long>(DBKey.APP_INSTALL_TIME, 0);
		// If no review time is stored, the install time is used, so the first prompt needs a full
		// day after install.
		long lastReview	= DB.GetPref<long>(DBKey.LAST_REVIEW_TIME, timeInstall);	//Count the install time as last review (t+0)
		const long secondsInADay = 60*60*24;
		long diff = timeNow - lastReview;

		if (forced) {
			//no way jose
		} else if (diff < secondsInADay) {
			UnityEngine.Debug.Log ("Tried to rate app too soon, only been " + (diff / 60 / 60) + " hours...");
			return;
		}

		// The counter is incremented and saved before the limit check, even for forced calls. A
		// stored 5 becomes 6, which is saved and then refused.
		int reviewsMade = DB.GetPref<int>(DBKey.REVIEW_REQUESTS_MADE, 0);
		reviewsMade++;
		DB.SetPref <int> (DBKey.REVIEW_REQUESTS_MADE, reviewsMade);

		if (forced) {
			//no way jose
		} else if (reviewsMade > 5) {
			UnityEngine.Debug.Log ("Tried to rate app too many times (" + reviewsMade + "!");
			return;
		}

		UnityEngine.Debug.Log ("Calling for app review...");

		if (Application.platform == RuntimePlatform.Android) {
			var url = "market://details?id=" + Application.productName;
			Debug.Log("PROMOTE: Sending user to: " + url);
			UnityEngine.Application.OpenURL(url);
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			//Let stores.cs handle this: Stores.RateApp
			UnityEngine.Debug.Log ("Requested store review on iOS");
		} else {
			Debug.LogError("Didn't know how to ask for review on platform: " + Application.platform);
		}
	}
}

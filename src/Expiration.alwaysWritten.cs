/*
 * Works out how many days are left before a build expires, counting from a stored build timestamp.
 * Init must run before HasExpired; until it does, _daysLeft is 0, which does not count as expired.
 */
using UnityEngine;

public static class Expiration {
	static readonly float _daysAllowed = 30f;	//Thirty days from build.

	public static float _daysLeft;

	public static void Init(bool active) {
		if (Application.isEditor) {
			DB.SetPref<long>(DBKey.LAST_BUILD_TIME, TimeUtils.GetUnixTime());
		}

		//If we're not using an active exp mechanism, just fake it/
		if (!active) {
			_daysLeft = float.PositiveInfinity;
			return;
		}
		
		long lastBuildTime = DB.GetPref <long> (DBKey.LAST_BUILD_TIME, TimeUtils.GetUnixTime());
		long timeNow = TimeUtils.GetUnixTime();

		float diff = (float)(timeNow - lastBuildTime);
		// For example, 45 days after the stored build time, daysSince is 45 and _daysLeft is 30 −
		// 45 = −15, so HasExpired returns true.
		float daysSince = diff / 86400f;
		_daysLeft = _daysAllowed - daysSince;

		if (active && SingletonMonoBehavior<App>.instance._debugBoot) {
			Debug.Log("Build expires in: " + Mathf.FloorToInt(_daysLeft) + " days.");
		}
	}
	public static bool HasExpired() {
		return _daysLeft < 0f;
	}
}

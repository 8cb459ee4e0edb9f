/*
 * Stores the install time and original version once, logs when the stored last-known version
 * differs from the running one, then saves the running version as the last known.
 */
using UnityEngine;

public static class VersionInfo
{
	public static void OnAppStartup()
	{
		if (!DB.HasPref(DBKey.APP_INSTALL_TIME))
		{
			long unixTime = TimeUtils.GetUnixTime();
			DB.SetPref(DBKey.APP_INSTALL_TIME, unixTime);
			DB.SetPref(DBKey.APP_ORIGINAL_VERSION, Application.version);
		}
		// Defaulting to the running version means a first run logs no upgrade.
		string pref = DB.GetPref(DBKey.APP_LAST_KNOWN_VERSION, Application.version);
		string version = Application.version;
		if (pref != version)
		{
			Debug.Log("VERSIONINFO: Detected version upgrade: " + pref + " to " + version);
		}
		DB.SetPref(DBKey.APP_LAST_KNOWN_VERSION, Application.version);
	}
}

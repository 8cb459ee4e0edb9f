using UnityEngine;
using System.Linq;
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

/// <summary>
/// Every key and value lives in PlayerPrefs as DES-encrypted Base64 text.
/// </summary>
public static class DB {
	public static bool _debug = false;
	public static string _dBTypeDelimiter = "!~";
	public static string _pickleDelimiter = "~~";

	public static void Init(bool clearAll) {
		//On fresh build, erase _any_ local prefs.
		if (clearAll) {
			ClearAll();
		}
	}

	///////////////
	///	 SETTERS //
	///////////////
	public static void SetPref <T> (DBKey k, T value) {
		SetPref <T> (k.ToString(), value);
	}

	/// <summary>
	/// Stores value.ToString() + "!~" + type name, encrypted as one string. A value whose text
	/// contains "!~" cannot be read back, since GetPref needs exactly two parts.
	/// </summary>
	public static void SetPref <T> (string keyName, T value) {
		if (value == null) {
			Debug.LogError("Could not set pref to null value: " + keyName);
			return;
		}

		if (_debug) {
			DBug.print("DB SET: " + keyName + " to " + value.ToString());
		}

		//Encrypt keys
		string encryptedKeyName = Crypto.Encrypt(keyName);

		//Encrypt values, unencrypt them when we grab them back out.
		//(Manufacture 'types' so that we can return the proper 
		//value from this encrypted junk)
		string valueType = typeof(T).ToString();
		string typedValade = value.ToString() + _dBTypeDelimiter + valueType;

		//SCREW IT. just encrypt the whole dang thing.
		string encryptedValue = Crypto.Encrypt(typedValade);

		PlayerPrefs.SetString(encryptedKeyName, encryptedValue);
	}

	/// <summary>
	/// A key matching several prefixes is cleared and counted once per match, so the count can
	/// exceed the number of keys.
	/// </summary>
	public static int ResetKeysWithPrefixes (string[] prefixes) {
		DBKey[] enums = EnumUtils.GetValues<DBKey>() as DBKey[];
		int counter = 0;
		string allPrefixes = string.Empty;
		foreach (var prefix in prefixes) {
			allPrefixes += " " + prefix;
		}
		for (int i = 0; i < enums.Length; i++) {
			var eStr = enums[i].ToString();
			foreach (var prefix in prefixes) {
				if (eStr.StartsWith(prefix, StringComparison.Ordinal)) {
					counter++;
					Clear(enums[i]);
				}
			}
		}
		Debug.Log("DB: Erased " + counter + " keys for prefixes:" + allPrefixes + ".");

		return counter;
	}


	///////////////
	///	 GETTERS //
	///////////////
	public static T GetPref <T> (DBKey k, T defaultValue) {
		return GetPref <T> (k.ToString(), defaultValue);
	}
	
	public static bool HasPref(DBKey key) {
		return HasPref(key.ToString());
	}
	public static bool HasPref(string key) {
		string encryptedKeyName = Crypto.Encrypt(key);
		return PlayerPrefs.HasKey (encryptedKeyName);
	}
	
	/// <summary>
	/// The stored type name is not checked against T; TypeUtils.Parse does the conversion. A
	/// corrupted entry makes Decrypt throw.
	/// </summary>
	public static T GetPref <T> (string keyName, T defaultValue) {
		string encryptedKeyName = Crypto.Encrypt(keyName);

		if (PlayerPrefs.HasKey(encryptedKeyName)) {
			//This contains my shit: encrypted value plus delimited type.
			string encryptedWithType = Crypto.Decrypt(PlayerPrefs.GetString(encryptedKeyName, defaultValue.ToString()));
			// Regex.Split takes the delimiter as a pattern. "!~" and "~~" hold no regex
			// metacharacters, so they match literally.
			string[] split = Regex.Split(encryptedWithType, _dBTypeDelimiter);	//Tilde is delimited character for type.			
			if (split.Length != 2) {
				Debug.LogError ("DB ERROR: Could not properly split string: " + encryptedWithType);
				return defaultValue;
			}

			T val = TypeUtils.Parse <T>(split[0]);

			if (_debug) {
				DBug.print ("DB RETURNED: " + keyName + ", " + split[0].ToString() + "(" + val.ToString() + ")");
			}
			return val;
		} else {
			if (_debug) {
				DBug.print ("DB RETURNED DEFAULT: " + keyName + ", " + defaultValue.ToString());
			}
			return defaultValue;
		}
	}
	

	//Kind of like a setter, but returns whether this was the first time, or any time afterwards.
	//For instance if you want to award coins the first time a match is won, call this with a 
	//particular key. If it's the first time this key was queried, it will return true and record
	//the event. Any subsequent calls with this key will return false.
	public static bool ConsumePref(string keyName) {
		bool hasIt = GetPref<bool>(keyName, false);
		if (!hasIt) {
			SetPref <bool> (keyName, true);
			return true;
		}
		return false;
	}
	public static bool ConsumePref(DBKey key) {
		return ConsumePref(key.ToString());
	}


	///////////////
	///	 CLEARING //
	///////////////
	public static void ClearAll() {
		//Ok this is weird, but don't screw up the timestamp on a new build.
		long lastBuildTime = GetPref <long> (DBKey.LAST_BUILD_TIME, TimeUtils.GetUnixTime());
		//And... don't mess up the card of the debug room, either.
		string ds = GetPref <string> (DBKey.DEBUG_ROOM_STACK, JsonConvert.SerializeObject(new LivingRoom.RoomStack("debug")));
		PlayerPrefs.DeleteAll();
		SetPref <long> (DBKey.LAST_BUILD_TIME, lastBuildTime);
		SetPref <string> (DBKey.DEBUG_ROOM_STACK, ds);
		if (_debug) {
			Debug.Log ("DB: Cleared all except " + DBKey.LAST_BUILD_TIME);
		}
	}
	public static void Clear (string key) {
		string encryptedKeyName = Crypto.Encrypt(key);
		PlayerPrefs.DeleteKey(encryptedKeyName);
	}
	public static void Clear(DBKey key) {
		Clear (key.ToString());
	}

	///////////////
	///	 ARRAYS ///
	///////////////
	public static string PickleArray (string[] arr) {
		string newStr = string.Empty;
		for (int i = 0; i < arr.Length; i++) {
			if (i > 0) { newStr += _pickleDelimiter; }
			newStr += arr[i];
		}
		return newStr;
	}
	public static string[] UnpickleArray (string pickled) {
		if (string.IsNullOrEmpty (pickled)) {
			return new string[0];
		}
		var arr = Regex.Split(pickled, _pickleDelimiter);
		return arr;
	}
}

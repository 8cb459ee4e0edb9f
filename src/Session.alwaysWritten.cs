using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

public class Session : MonoBehaviour {
	bool _initted = false;
	bool _debug = false;
	public string _sessionName;

	Dictionary <string, object> _sessionData;

	void Log (string message) {
		if (_debug) {
			print ("Session: " + _sessionName + ": " + message);
		}
	}

	Session[] FindSessions () {
		return GameObject.FindObjectsOfType<Session>();
	}

	/// <summary>
	/// Runs once per object. _initted is set before the duplicate check, so a destroyed duplicate
	/// is never processed again.
	/// </summary>
	public void Init () {
		if (_initted) { return; }

		if (transform.parent) {
			Debug.LogWarning("SESSION: It is unwise for the session object to have a parent, because it attempts to preserve itself between scenes, which may result in unwanted objects being preserved.");
		}

		//Build a dictionary.
		_sessionData = new Dictionary<string, object>(); 

        _sessionName = StringUtils.RandomName() + "_" + UnityEngine.Random.Range(1, 1000000);

		_initted = true;

		//If an object is attempting to create a session when one already exists from another game level, 
		//kill the duplicate, and end session creation if true.
		Session[] sessions = FindSessions();
		// The result includes this object, so more than one means another session already exists.
		if (sessions.Length > 1) {
			//There is already a game object in the scene... Kill this 
			//extraneous one and exit the create session method
			Log(" was an unwanted duplicate, and was destroyed.");
			Destroy(gameObject);
			return;
		}				
		
		DontDestroyOnLoad(gameObject);
		
		// Only the kept session subscribes. Each scene load calls Init on every session, removing
		// copies the new scene brought.
		SceneManager.sceneLoaded += OnSceneChange;
	}
	
	public void OnSceneChange (Scene scene, LoadSceneMode mode) {
		Log ("detected a scene change. Cleaning up duplicate session objects.");

		foreach (var sn in FindSessions()) {
			sn.Init();
		}
	}
	
	/// <summary>
	/// Throws InvalidCastException if the stored object is not a T.
	/// </summary>
	public T GetPref <T> (string keyName, T def) {
		if (!_initted) {
			Init();
		}
		T val = def;
		if (_sessionData.ContainsKey(keyName)) {
			val = (T) (_sessionData[keyName]);
			Log("Found key " + keyName + "=" + val.ToString());
		} else {
			Log ("No value for key: " + keyName + ". Returning default.");
		}

		return val;
	}
	
	public void SetPref <T> (string keyName, T val) {
		if (!_initted) { Init(); }
		Log("Added " + keyName + " (value = " + val.ToString() + ")");
		if (_sessionData.ContainsKey(keyName)) {
			_sessionData[keyName] = val;
		} else {
			_sessionData.Add(keyName, val);
		}
	}	
}

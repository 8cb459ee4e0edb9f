/*
 * Loads UI settings data, either by fetching spreadsheet sheets and saving them as a JSON
 * resource, or straight from that saved resource. Both paths end in Finish, which always parses
 * the saved resource into _uiData, so fetched data is only used through the saved copy. The lookup
 * methods scan the lists in order, return the first match, and log an error and return null on a
 * miss.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;
using Shop;

public class SettingsLoader : SingletonMonoBehavior<SettingsLoader> {
	SetupTask _thisTask;
	UnityAction <string> _burnCallback;

	GSFULoader_Params _parms;
	string _tag;
    public UIDataDoc _uiData;

    /// <summary>
    /// parms is positional: [0] is whether to fetch and [1] is the SetupTask. A null list is
    /// replaced with one that skips the fetch.
    /// </summary>
    public void Init(List<object> parms) {

		_tag = StringUtils.MakeTag("uiData");

        //quick and dirty faking.
        if (parms == null) {
            parms = new List<object>();
            parms.Add(false);
            parms.Add(new SetupTask(null, null, "FakeUIDataLoad"));
        }

		var fetch 			= (bool) 		parms[0];
		_thisTask 			= (SetupTask)	parms[1];

		if (fetch) {
			Timing.RunCoroutine(Fetch(), _tag);
		} else {
            Finish();
		}
	}

    IEnumerator<float> Fetch() {
        GSFULoader loader = gameObject.AddComponent<GSFULoader>();

        _parms = new GSFULoader_Params();
        _parms.spreadsheetId = "YOUR_SPREADSHEET_ID";
        // The coroutine runs under _tag and waits until the loader finishes. Only then are the
        // received data and sheet names read, and after that the component is removed.
        yield return Timing.WaitUntilDone(loader.Load(_parms), _tag);
        var received = loader._receivedData;
        var sheets = loader._sheetNames;
        Destroy (loader);

        _uiData = new UIDataDoc();

        // Received data and sheet names are paired by index. Sheets with other names are ignored,
        // and a sheet that is missing leaves its list null.
        for (int i = 0; i < received.Count; i++) {
            //Assign the values, and make sure a value for null was returned.
            var rec = received[i];
            var sheet = sheets[i];

            if (sheet ==  "HighScoreUI") {
                _uiData._highscoreData = JsonConvert.DeserializeObject
                                        <List<HighScoreUIInfo>>(rec);
            }
            if (sheet == "HighScoreKeys") {
                _uiData._highscoreKeys = JsonConvert.DeserializeObject 
                                        <List<HighScoreKeyInfo>>(rec);
            }

            if (sheet == "BoxThemes") {
                _uiData._boxThemes = JsonConvert.DeserializeObject <List<BoxTheme>>(rec);
            }
        }

        string allJson = JsonConvert.SerializeObject(_uiData);
        ResourcesUtils.Save(DBKey.R_SETTINGS, 
            ResourcesUtils.ResourceType.JSON, 
            allJson);

        Finish();
    }

    void Finish() {
        //Parse the locally -loaded version.
        TextAsset toParse = ResourcesUtils.Load(DBKey.R_SETTINGS.ToString());      
        string jsonToParse = toParse.text;
        ResourcesUtils.Unload(toParse);
        _uiData = JsonConvert.DeserializeObject 
                                       <UIDataDoc>(jsonToParse);

        // Without an App instance, the setup task is never reported as complete; only a warning is
        // logged.
        if (SingletonMonoBehavior<App>.instance != null) {
            SingletonMonoBehavior<App>.instance.TaskComplete(_thisTask);
        } else {
            Debug.LogWarning("No app object, cannot TaskComplete for UIData");
        }
    }


	public HighScoreUIInfo GetHighScoreUIInfo (LivingRoomGame game) {
		for (int i = 0; i < _uiData._highscoreData.Count; i++) {
			// The enum name must match GameName exactly, case included.
			if (_uiData._highscoreData[i].GameName == game.ToString()) { 
				return _uiData._highscoreData[i];
			}
		}
		Debug.LogError("Couldn't find high score UI row with name: " + game.ToString());
		return null;
	}

	public HighScoreKeyInfo GetHighScoreKeyInfo (string tableName) {
		for (int i = 0; i < _uiData._highscoreKeys.Count; i++ ) {
			if (_uiData._highscoreKeys[i].TableName == tableName) {
				return _uiData._highscoreKeys[i];
			}
		}
		Debug.LogError ("Couldn't find high score key row with tableName: " + tableName);
		return null;
	}
}

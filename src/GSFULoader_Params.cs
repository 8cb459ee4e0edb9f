/*
 * Serializable settings for a sheet load; Load reads only spreadsheetId from them.
 */
using System;

[Serializable]
public class GSFULoader_Params {
		public CloudConnectorCore.QueryType query;
		public string webServiceUrl = string.Empty;
		public string spreadsheetId = string.Empty;
		public string servicePassword = "passcode";
		public float timeOutLimit = 30f;
		public bool usePOST = true;
}

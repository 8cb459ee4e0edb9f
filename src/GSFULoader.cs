/*
 * A coroutine-style loader that asks CloudConnectorCore for every table of a spreadsheet and waits
 * for the processed response. The sheet names and JSON strings from that response are left in
 * public fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GSFULoader : MonoBehaviour {

	public enum GSFULoaderState{
		STARTING, FETCHING, COMPLETE, ERROR
	}

	public List<string> _receivedData;
	public List<string> _sheetNames;
	public CloudConnectorCore.QueryType _query;
	public GSFULoaderState _status;

	public IEnumerator<float> Load(GSFULoader_Params parms){
		_status = GSFULoaderState.STARTING;

		CloudConnectorCore.SetUp( parms.spreadsheetId );

		CloudConnectorCore.processedResponseCallback.AddListener( this.OnReceiveData );

		bool runtime = true;
	
		CloudConnectorCore.GetAllTables( runtime );

		_status = GSFULoaderState.FETCHING;
		
		// Yields on every step until OnReceiveData sets the status to COMPLETE.
		while( _status == GSFULoaderState.FETCHING ){
			yield return Mathf.NegativeInfinity;
		}
		
		// The listener is removed after completion so that later responses don't overwrite these
		// fields.
		CloudConnectorCore.processedResponseCallback.RemoveListener( this.OnReceiveData );
	}

	private void OnReceiveData( CloudConnectorCore.QueryType query, List<string> objTypeNames, List<string> jsonData ){
		_query 		= query;
		_sheetNames = objTypeNames;
		_receivedData 	= jsonData;
		_status		= GSFULoaderState.COMPLETE;
	}

}

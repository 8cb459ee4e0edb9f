/*
 * Runs a high score table's network calls as coroutines and keeps the latest parsed result of each
 * in a public field for callers to read after the coroutine ends. Init stores the table parameters
 * and creates the list of outgoing requests, so it must run before any request. Each
 * EDD_RestRequest registers itself in that list when it performs, which lets Stop abort the ones
 * still in flight and hand their parameters back to TryAgain. Requests awaited here run through
 * MEC under this service's tag, so Stop also kills them, and Log filters every message by
 * _logLevelShown.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;
using MEC;

namespace RaltaVex
{
    public class EDD_HighScoreService : KTBehavior
    {
        public LogLevel _logLevelShown;

        [HideInInspector]
        public EDD_InitParams _currParms;

        /// <summary>
        /// Each result field is replaced only when its request finishes without being aborted; an
        /// aborted request leaves the previous value in place.
        /// </summary>
        public EDD_Table _latestTable;
        public EDD_Elegibility _wasElegible;
        public EDD_Timestamp _serverTime;
        public EDD_PositionAdded _positionAdded;

        /// <summary>
        /// Requests registered by EDD_RestRequest.Perform; null until Init, and replaced by a new
        /// empty list in Stop.
        /// </summary>
        List<EDD_RestRequest> _outgoing;

        /// <summary>
        /// Counter behind GetName, so each name is the service tag followed by a rising number,
        /// such as tag_1 and then tag_2.
        /// </summary>
        long _tagCounter;
        
        string _serviceID;

        public void Init(string jsonKey)
        {
            // A null result stops here, so nothing is set up and later requests would find
            // _currParms and _outgoing unset.
            EDD_InitParams initParms = JsonUtility.FromJson<EDD_InitParams>(jsonKey);
            if (initParms == null)
            {
                Log("Your json key during init was malformed. The high score service was not initialized. Make sure it is correct, or make a new table, copy it, and try again.", LogLevel.ERRORS);
                return;
            }
            Init(initParms);
        }
        
        public void Init(EDD_InitParams parms)
        {
            // MEC groups this service's coroutines under this tag, so Stop can kill all of them
            // with one call.
            _serviceID = Routines.GetTag(this, "eddHS");
            _currParms = parms;

            _outgoing = new List<EDD_RestRequest>();

            Log("Initted for table " + parms._tableName, LogLevel.ALL);
        }

        public string GetName()
        {
            _tagCounter++;
            return _serviceID + "_" + _tagCounter;
        }

        public List<EDD_Request_Params> Stop()
        {
            Timing.KillCoroutines(_serviceID);
            int didCancel = 0;

            List<EDD_Request_Params> stored = new List<EDD_Request_Params>();

            for (int i = 0; i < _outgoing.Count;i++)
            {
                EDD_Request_Params parms = _outgoing[i]._params;
                // Stop returns true only for a request that was still in flight and got aborted;
                // finished ones are dropped, so only unfinished work comes back for retry.
                bool hadTimeToKill = _outgoing[i].Stop();
                if (hadTimeToKill)
                {
                    stored.Add(parms);
                    didCancel++;
                }
            }

            Log("Stopped " + didCancel + " pending network requests." ,LogLevel.ALL);
            _outgoing = new List<EDD_RestRequest>();

            return stored;
        }

        public void AddOutgoing(EDD_RestRequest req)
        {
            _outgoing.Add(req);
        }

        public IEnumerator<float> TryAgain(List<EDD_Request_Params> unfinished)
        {
            for (int i = 0; i < unfinished.Count;i++)
            {
                EDD_Request_Params currParams = unfinished[i];

                Log("Trying request again: " + currParams._name, LogLevel.ALL);

                currParams._context = this;

                EDD_RestRequest req = new EDD_RestRequest(currParams);
                // Started with Unity's StartCoroutine rather than under the MEC tag, so Stop's
                // KillCoroutines does not end these, though Stop still aborts their web requests
                // through the registry.
                StartCoroutine(req.Perform());
            }

            // MEC treats negative infinity as a one-frame wait.
            yield return float.NegativeInfinity;
        }

        public IEnumerator<float> GetTable()
        {
            string uri = string.Format("/api/{0}?table_key={1}", _currParms._tableName, _currParms._tableKey);
            EDD_Request_Params parms = new EDD_Request_Params(this, "GetTable", uri, string.Empty, "GET");
            EDD_RestRequest request = new EDD_RestRequest(parms);
            yield return Timing.WaitUntilDone(request.Perform(), _serviceID);
            
            if (request._aborted)
            {
                yield break;
            }

            // The server answers with a bare array, and JsonUtility needs it wrapped in an object
            // first. A failed request has no response and leaves the table null.
            if (request._response != null) request._response = JSONUtils.WrapArray(request._response);
            _latestTable = request.Parse<EDD_Table>();
            for (int i = 0; _latestTable != null && i < _latestTable.values.Count; i++)
            {
                // Places are 1-based in the order the server sent: index 0 becomes place 1, shown
                // as 1st, and index 11 becomes 12th.
                _latestTable.values[i].placeString = StringUtils.GetPlaceString(i+1);
                _latestTable.values[i].place = i+1;
            }
        }

        public IEnumerator<float> CheckElegibility(double score, string by_whom)
        {
            // by_whom is URL-escaped and a null name is sent as empty; the score uses the double's
            // default string form.
            string uri = string.Format("/api/{0}/check?score={1}&by_whom={2}&table_key={3}",_currParms._tableName, score, Uri.EscapeDataString(by_whom ?? string.Empty), _currParms._tableKey);
            EDD_Request_Params parms = new EDD_Request_Params(this, "CheckElegibility", uri, string.Empty, "GET");
            EDD_RestRequest request = new EDD_RestRequest(parms);
            yield return Timing.WaitUntilDone(request.Perform(), _serviceID);

            if (request._aborted)
            {
                yield break;
            }

            _wasElegible = request.Parse<EDD_Elegibility>();
            
        }

        public IEnumerator<float> CheckElegibility(EDD_AddRecord_Body b)
        {
            yield return Timing.WaitUntilDone(CheckElegibility(b.score, b.by_whom), _serviceID);
        }

        public IEnumerator<float> GetServerTime()
        {
            string uri = "/timestamp";
            EDD_Request_Params parms = new EDD_Request_Params(this, "GetServerTime", uri, string.Empty, "GET");
            EDD_RestRequest request = new EDD_RestRequest(parms);
            yield return Timing.WaitUntilDone(request.Perform(), _serviceID);

            if (request._aborted)
            {
                yield break;
            }

            _serverTime = request.Parse<EDD_Timestamp>();
        }

        public IEnumerator<float> AddRecordToTable(EDD_AddRecord_Body bodyObject)
        {
            string uri = "/api/" + _currParms._tableName;

            string bodyJSON = JsonUtility.ToJson(bodyObject);

            EDD_Request_Params parms = new EDD_Request_Params(this, "AddRecordToTable", uri, bodyJSON, "POST");
            EDD_RestRequest request = new EDD_RestRequest(parms);

            yield return Timing.WaitUntilDone(request.Perform(), _serviceID);

            if (request._aborted)
            {
                yield break;
            }

            _positionAdded = request.Parse<EDD_PositionAdded>();
            //+1 because server db starts at index 0, but the UI should start at index 1
            if (_positionAdded != null) _positionAdded.position++;
        }


        public void Log(string msg, LogLevel level = LogLevel.ALL)
        {
            float time = Mathf.Floor(Time.realtimeSinceStartup * 100f) / 100f;

            string title = "<color=gray>" + "MSG";
            if (level == LogLevel.WARNINGS)
            {
                title = "<color=yellow>" + "WARN";
            }
            else if (level == LogLevel.ERRORS)
            {
                title = "<color=red>" + "ERR";
            }
            // The prefix carries the time cut to hundredths and is colored by level, e.g. HS
            // ERR(@12.34s): in red, with the message after it uncolored.
            title = "HS " + title + "(@" + time + "s): </color>";

            // This compares enum values, so which messages pass depends on the member order of
            // LogLevel.
            if (level >= _logLevelShown)
            {
                Debug.Log(title + msg);
            }
        }
    }
}

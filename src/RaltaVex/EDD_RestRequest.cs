/*
 * Sends one HTTP call through UnityWebRequest as a coroutine and keeps the response text for Parse
 * to turn into a typed object. Perform registers the request with its context service, builds the
 * URL, body and headers, then polls each frame until the call ends. Stop aborts a call still in
 * flight, which makes Perform end silently and Parse return the default value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace RaltaVex
{
    [Serializable]
    public class EDD_RestRequest
    {
        public EDD_Request_Params _params;

        /// <summary>
        /// Null until a call succeeds; Perform clears it first, so a failed call leaves it null.
        /// </summary>
        public string _response;

        public UnityWebRequest _www;

        public bool _aborted;

        public EDD_RestRequest(EDD_Request_Params p)
        {
            _params = p;
        }

        public T Parse<T>()
        {
            if (_aborted)
            {
                return default(T);
            }
            T ret = JsonUtility.FromJson<T>(_response);
            
            if (ret == null)
            {
                _params._context.Log(_params._name + " failed to parse json. Invalid json was: " +_response, LogLevel.ERRORS);
            }

            return ret;
        }

        /// <summary>
        /// Counts a missing request, an aborted one, or any HTTP, network or error-message failure
        /// as complete, so Stop only aborts a call that is really still running.
        /// </summary>
        private bool IsComplete(UnityWebRequest r)
        {
            if (r == null)
            {
                return true;
            }
            if (r.isDone || _aborted)
            {
                return true;
            }
            if (r.isHttpError || r.isNetworkError)
            {
                return true;
            }
            if (!string.IsNullOrEmpty(r.error))
            {
                return true;
            }
            return false;
        }

        public bool Stop()
        {
            if (IsComplete(_www))
            {
                return false;//was already complete.
            }

            _www.Abort();
            _aborted = true;
            return true;
        }

        public IEnumerator<float> Perform()
        {
            _response = null;

            // With no connection the call ends before registering, so Stop never sees it and
            // _response stays null.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                _params._context.Log("Internet is disconnected. Cannot perform request.", LogLevel.ERRORS);
                yield break;
            }

            _params._context.AddOutgoing(this);

            // When the same object is performed again, its older call is aborted and waited out
            // before the new one is created.
            if (_www != null)
            {
                Stop();
                while (!IsComplete(_www))
                {
                    yield return 0f;
                }
                _www = null;
            }

            _www = new UnityWebRequest(_params._urlBase + _params._uri);

            byte[] bodyRaw = null;

            if (_params._RESTVerb == "POST")
            {
                // An empty body only draws a warning and is sent as a null upload rather than an
                // empty byte array.
                if (string.IsNullOrEmpty(_params._body))
                {
                    _params._context.Log("Posting empty body?", LogLevel.WARNINGS);
                }
                else
                {
                    string body = _params._body;
                    bodyRaw = new UTF8Encoding().GetBytes(body);
                }

                _www.SetRequestHeader("Content-Type", "application/json");
            }

            _www.uploadHandler = new UploadHandlerRaw(bodyRaw);
            _www.downloadHandler = new DownloadHandlerBuffer();

            _www.method = _params._RESTVerb;
            // Timeout is in seconds; the headers carry the parameters' fingerprint, epoch
            // timestamp and table key.
            _www.timeout = 6;
            
            _www.SetRequestHeader("Fingerprint", _params.GetFingerprint());
            _www.SetRequestHeader("Timestamp", _params._epoch.ToString());
            _www.SetRequestHeader("Tablekey", _params._info._tableKey);

            float startTime = Time.realtimeSinceStartup;

            _www.SendWebRequest();

            // Polls once per frame; negative infinity is MEC's one-frame wait.
            while (!_www.isDone && !_www.isNetworkError)
            {
                yield return Single.NegativeInfinity;
            }

            float duration = Time.realtimeSinceStartup - startTime;
            duration = Mathf.Floor(duration * 100f) / 100f;

            // An aborted call ends without logging and an error is logged; in both cases _response
            // stays null.
            if (_aborted)
            {
                yield break;
            }
            else if (!string.IsNullOrEmpty(_www.error))
            {
                _params._context.Log(_www.error, LogLevel.ERRORS);
            }
            else
            {
                _response = _www.downloadHandler.text;
                _params._context.Log("Success! Took " + duration + "s. Response = " + _response, LogLevel.ALL);
            }
        }
    }
}

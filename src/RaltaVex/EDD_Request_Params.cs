using System;

namespace RaltaVex
{
    /// <summary>
    /// One request as the service made it. It keeps the service's init params and URL base, so it
    /// can be sent again by TryAgain after a Stop.
    /// </summary>
    [Serializable]
    public class EDD_Request_Params
    {
        public EDD_HighScoreService _context;
        public string _name;
        public string _uri;
        public string _body;
        public string _RESTVerb;
        public string _urlBase;
        public long _epoch;
        public EDD_InitParams _info;

        public EDD_Request_Params(EDD_HighScoreService context, string name, string uri, string body, string verb)
        {
            _context = context;
            _name = name;
            _uri = uri;
            _body = body;
            _RESTVerb = verb;
            _info = context._currParms;
            _urlBase = _info._urlBase;
            _epoch = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Hash of everything the request carries plus the table key, sent with it as a header.
        /// </summary>
        public string GetFingerprint()
        {
            return CryptoUtils.SHA256(_RESTVerb + _uri + _body + _epoch + _info._tableKey);
        }
    }
}

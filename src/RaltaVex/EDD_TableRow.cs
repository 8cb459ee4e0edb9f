using System;

namespace RaltaVex
{
    /// <summary>
    /// One stored score. place and placeString are not sent by the server; GetTable fills them in.
    /// </summary>
    [Serializable]
    public class EDD_TableRow
    {
        public double score;
        public string by_whom;
        public string placeString;
        public int place;
    }
}

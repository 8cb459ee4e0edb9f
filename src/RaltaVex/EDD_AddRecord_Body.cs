using System;

namespace RaltaVex
{
    /// <summary>
    /// The JSON body posted by AddRecordToTable. when_happened is seconds since the Unix epoch.
    /// </summary>
    [Serializable]
    public class EDD_AddRecord_Body
    {
        public double score;
        public string by_whom;
        public double when_happened;
        public string locale;

        public EDD_AddRecord_Body()
        {
        }

        public EDD_AddRecord_Body(double score, string by_whom, string locale)
        {
            this.score = score;
            this.by_whom = by_whom;
            this.locale = locale;
            when_happened = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
        }
    }
}

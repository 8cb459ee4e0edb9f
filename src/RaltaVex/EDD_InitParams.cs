using System;

namespace RaltaVex
{
    /// <summary>
    /// What a table's JSON key holds: the table, its key, and the server address every request of
    /// the service goes to.
    /// </summary>
    [Serializable]
    public class EDD_InitParams
    {
        public string _tableName;
        public string _tableKey;
        public string _urlBase;
    }
}

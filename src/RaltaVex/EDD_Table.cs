using System;
using System.Collections.Generic;

namespace RaltaVex
{
    /// <summary>
    /// A table as GetTable reads it: the server's bare array, wrapped under "values", best first.
    /// </summary>
    [Serializable]
    public class EDD_Table
    {
        public List<EDD_TableRow> values;
    }
}

using System;

namespace RaltaVex
{
    /// <summary>
    /// The server sends the new row's index from 0; AddRecordToTable turns it into a place from 1.
    /// </summary>
    [Serializable]
    public class EDD_PositionAdded
    {
        public int position;
    }
}

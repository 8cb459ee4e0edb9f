using System;

namespace RaltaVex
{
    /// <summary>
    /// The server's answer to GET /timestamp; nothing in the game reads its contents.
    /// </summary>
    [Serializable]
    public class EDD_Timestamp
    {
    }
}

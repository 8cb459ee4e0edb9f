using UnityEngine;

namespace RaltaVex
{
    public static class JSONUtils
    {
        /// <summary>
        /// Take in a json array (noted as json starting with [) and wrap it in an object with the "values" key
        /// </summary>
        public static string WrapArray(string jsonArray)
        {
            return "{\"values\":" + jsonArray + "}";
        }
    }
}

// Stand-in for Unity's UnityEngine.Debug: writes to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string kind, object message, Object context)
        {
            string text = message == null ? "Null" : message is Object o && !o ? "null" : message.ToString();
            // Appends the context's name to the text, while Unity keeps the context apart from the
            // message.
            Console.WriteLine(kind + text + (Object.IsNull(context) ? "" : " [" + context.name + "]"));
        }

        public static void Log(object message) => Write("", message, null);
        public static void LogWarning(object message) => Write("Warning: ", message, null);
        public static void LogError(object message) => Write("Error: ", message, null);
        public static void LogException(Exception exception) => Write("Exception: ", exception, null);
    }
}

/*
 * Declares four log levels numbered ALL=0, WARNINGS=1, ERRORS=2 and OFF=3, so a numeric comparison
 * follows that order.
 */
namespace RaltaVex
{
    public enum LogLevel
    {
        ALL,
        WARNINGS,
        ERRORS,
        OFF
    }
}

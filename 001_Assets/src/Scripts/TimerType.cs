/*
 * Selects between an elapsed-time stopwatch timer and a date-based timer.
 */
namespace CyleBex
{
    public enum TimerType
    {
        Stopwatch = 0,
        Date = 1,
    }
}

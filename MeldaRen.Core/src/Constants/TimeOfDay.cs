/*
 * Parts of the day, numbered from zero: morning, afternoon, evening.
 */
namespace MeldaRen.Core.Constants
{
    public enum TimeOfDay
    {
        Morning = 0,
        Afternoon = 1,
        Evening = 2
    }
}

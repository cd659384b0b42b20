namespace MeldaRen.Core.Utilities
{
    using System;

    /// <summary>
    /// this class houses all datetime related functions
    /// </summary>
    public class DateTimeUtil
    {
        /// <summary>
        /// This method is for AgeCalculator
        /// </summary>
        /// <param name="interval">interval</param>
        /// <param name="date1">date1</param>
        /// <param name="date2">date2</param>
        /// <returns>the calculated age</returns>
        public static int DateDiff(DateInterval interval, DateTime date1, DateTime date2)
        {
            
            TimeSpan ts = date2 - date1;
            // Recomputing the span has no further effect, since the first line already set it.
            ts = date2 - date1;
            int x = 0;

            switch (interval)
            {

                case DateInterval.Month:
                    // Only calendar months are counted and days are ignored, e.g. Jan 31 to Feb 1
                    // gives 1.
                    x = ((date2.Month - date1.Month) + (12 * (date2.Year - date1.Year)));
                    break;

                case DateInterval.Day:
                    // Fractional days are truncated toward zero, e.g. 1.9 gives 1 and -1.9 gives
                    // -1; any other interval gives 0.
                    x = Fix(ts.TotalDays);
                    break;
            }

            return x;
        }
        
        /// <summary>
        /// this method Fixes the given number to the floor
        /// </summary>
        /// <param name="Number">number to floor</param>
        /// <returns>floored number</returns>
        private static int Fix(double Number)
        {
            // Casting to int overflows for spans beyond the int range of days.
            if (Number >= 0)
            {
                return ((int)Math.Floor(Number));
            }
            else
            {
                return ((int)Math.Ceiling(Number));
            }
        }
    }

}

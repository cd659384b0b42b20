using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// A site's direct-debit (EFT) collection date settings, read once from the site's system
    /// configuration when the helper is built:
    /// DirectDebitDateModule (module switched on), UseSetDirectDebitDates (collect on set dates),
    /// EFTNextCollectionDate (the next collection run) and EFTDates (the days of the month the
    /// bank collects on, comma separated, e.g. "1,15").
    /// </summary>
    public class EFTDatesSettingsHelper
    {
        public const string DirectDebitDateModuleKey = "DirectDebitDateModule";
        public const string UseSetDirectDebitDatesKey = "UseSetDirectDebitDates";
        public const string NextCollectionDateKey = "EFTNextCollectionDate";
        public const string EFTDatesKey = "EFTDates";

        private readonly List<int> _collectionDays;

        public EFTDatesSettingsHelper(string siteId)
        {
            var settings = new MeldaRen.Core.Data.SystemConfigurations();
            SiteId = siteId;
            DirectDebitDateModule = ParseFlag(settings.GetConfigurationValue(DirectDebitDateModuleKey, siteId));
            UseSetDirectDebitDates = ParseFlag(settings.GetConfigurationValue(UseSetDirectDebitDatesKey, siteId));
            NextDirectDebitDate = ParseDate(settings.GetConfigurationValue(NextCollectionDateKey, siteId));
            _collectionDays = ParseDays(settings.GetConfigurationValue(EFTDatesKey, siteId));
        }

        public string SiteId { get; private set; }

        public bool DirectDebitDateModule { get; private set; }

        public bool UseSetDirectDebitDates { get; private set; }

        /// <summary>
        /// The configured next collection run, or null when it is not set or not a date.
        /// </summary>
        public DateTime? NextDirectDebitDate { get; private set; }

        /// <summary>
        /// True when the module is on and at least one collection day is set.
        /// </summary>
        public bool IsDirectDebitDateModuleConfigured()
        {
            return DirectDebitDateModule && _collectionDays.Count > 0;
        }

        /// <summary>
        /// The next numberOfDates collection dates after today, in order. A day past the end of a
        /// month falls on its last day (31 gives 28/02). No days set, or a count of 0 or less,
        /// gives an empty list.
        /// </summary>
        public IList<DateTime> GetNextDirectDebitDates(int numberOfDates)
        {
            var fromDate = DateTime.Today;
            var dates = new List<DateTime>();
            if (numberOfDates <= 0 || _collectionDays.Count == 0)
                return dates;

            var month = new DateTime(fromDate.Year, fromDate.Month, 1);
            while (dates.Count < numberOfDates)
            {
                foreach (var date in _collectionDays.Select(d => DateHelper.GetSafeDateTime(month.Year, month.Month, d)).Distinct())
                {
                    if (date > fromDate.Date && dates.Count < numberOfDates)
                        dates.Add(date);
                }
                month = month.AddMonths(1);
            }
            return dates;
        }

        private static bool ParseFlag(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;
            value = value.Trim();
            bool flag;
            if (bool.TryParse(value, out flag))
                return flag;
            int number;
            return int.TryParse(value, out number) && number != 0;
        }

        private static DateTime? ParseDate(string value)
        {
            DateTime date;
            if (string.IsNullOrWhiteSpace(value))
                return null;
            if (DateTime.TryParse(value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(value.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                return date.Date;
            return null;
        }

        private static List<int> ParseDays(string value)
        {
            var days = new List<int>();
            if (string.IsNullOrWhiteSpace(value))
                return days;
            foreach (var part in value.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int day;
                if (int.TryParse(part.Trim(), out day) && day >= 1 && day <= 31 && !days.Contains(day))
                    days.Add(day);
            }
            days.Sort();
            return days;
        }
    }
}

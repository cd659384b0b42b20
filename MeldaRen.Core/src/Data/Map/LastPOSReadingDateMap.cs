/*
 * Builds one LastPOSReadingDate from a row's date/time and table-name columns.
 */
using System;
using System.Data;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Data.Map;


namespace MeldaRen.Core.Data.Map
{
    public class LastPOSReadingDateMap
    {
        public static string EDATETIME = "EDateTime";
        public static string TABLENAME = "TableName";
       
        public static LastPOSReadingDate Map(DataRow row)
        {

            // The date is turned into text and parsed again under the current culture; a null cell
            // becomes empty text and throws FormatException.
            var lastPosReadingDate = new LastPOSReadingDate
            {
                EDateTime = Convert.ToDateTime(row[EDATETIME].ToString()),
                TableName = row[TABLENAME].ToString()
            };

            return lastPosReadingDate;
        }

    }
}

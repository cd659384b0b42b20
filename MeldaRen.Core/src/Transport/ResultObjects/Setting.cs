/*
 * Holds one named setting whose value may be a string, long, date, decimal or boolean.
 */
using System;
using System.Xml.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class Setting
    {
        public Setting()
        {
            // Long, date and decimal values start at their type's MinValue, so an unassigned one
            // can be told apart from a real zero; BooleanValue has no such marker and starts
            // false.
            LongValue = long.MinValue;
            DateTimeValue = DateTime.MinValue;
            DecimalValue = decimal.MinValue;
            Name = null;
            StringValue = null;
        }

        public string Name { get; set; }
        public string StringValue { get; set; }
        public long LongValue { get; set; }
        public DateTime DateTimeValue { get; set; }
        public decimal DecimalValue { get; set; }
        public bool BooleanValue { get; set; }
    }
}

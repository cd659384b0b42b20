/*
 * Maps reading rows in two shapes: Map(DataRow) builds a ReadingDetails line, and
 * MapReading(DataRow) builds a Readings header with many optional and nullable columns.
 * Map(DataTable) produces only detail lines, calling Map(DataRow) for each row in table order,
 * while MapReading works one row at a time. Escape cleans the print lines during detail mapping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data.DataEntities;


namespace MeldaRen.Core.Data.Map
{
    public sealed class ReadingDetailsMap
    {

        public static string READINGID = "ReadingId";
        public static string SEQUENCEID = "SequenceId";
        public static string PRINTLINE = "PrintLine";
        public static string DESCRIPTION = "Description";
        public static string VALUE = "Value";
        public static string RUNDATE = "RunDate";
        public static string USERID = "UserID";
        public static string SITEID = "SiteID";
        public static string READINGTYPE = "ReadingType";
        public static string REFERENCE = "Reference";
        public static string PCID = "PCID";
        public static string FORUSERID = "ForUserId";
        public static string FORPCID = "ForPCID";
        public static string ISFINAL = "IsFinal";
        public static string TERMINALNAME = "TerminalName";
        public static string DETAILS = "Details";
        public static string ISBLIND = "IsBlind";
        public static string DisplayID = "DisplayID";


        /// <summary>
        /// Replaces every angle bracket with a space, so the length is kept; for example,
        /// "&lt;Total&gt;" becomes " Total ".
        /// </summary>
        private static string Escape(string p)
        {
            return p.Replace('<', ' ').Replace('>', ' ');
        }

        /// <summary>
        /// Only five columns are read here. Numeric ones are parsed from text, so a DBNull in
        /// ReadingId, SequenceId or Value becomes empty text and throws FormatException.
        /// </summary>
        public static ReadingDetails Map(DataRow row)
        {

            ReadingDetails readingdetails = new ReadingDetails()
                                            	{
                                            		ReadingId = Convert.ToInt32(row[READINGID].ToString()),
                                            		SequenceId = Convert.ToInt32(row[SEQUENCEID].ToString()),
                                            		PrintLine = Escape(row[PRINTLINE].ToString()),
                                            		Description = row[DESCRIPTION].ToString(),
                                            		Value = Convert.ToDecimal(row[VALUE].ToString())
                                            	};

            return readingdetails;
        }

        /// <summary>
        /// ReadingType is cast from an Int16 to EnumReadingType with no range check, so any short
        /// value is accepted. Reference, ForUserId and TerminalName become empty strings when null,
        /// while PCID, ForPCID and IsFinal become null. Details, IsBlind and DisplayID are
        /// optional: a missing column gives empty text, false or 0.
        /// </summary>
        public static Readings MapReading(DataRow row)
        {
            // IsBlind is false when the column is absent, when the cell is DBNull, or when its
            // text is exactly "0"; any other text, such as "1", gives true.
            var reading = new Readings()
                              {
                              ReadingId = Convert.ToInt32(row[READINGID].ToString()), 
                              RunDate = Convert.ToDateTime(row[RUNDATE].ToString()), 
                              UserId = row[USERID].ToString(), 
                              SiteId = row[SITEID].ToString(), 
                              ReadingType = (EnumReadingType) Convert.ToInt16(row[READINGTYPE].ToString()), 
                              Reference = row[REFERENCE] == DBNull.Value ? string.Empty : row[REFERENCE].ToString(), 
                              PCID = row[PCID] == DBNull.Value ? null : new int?(Convert.ToInt32(row[PCID].ToString())), 
                              ForUserId = row[FORUSERID] == DBNull.Value ? string.Empty : row[FORUSERID].ToString(), 
                              ForPCID = row[FORPCID] == DBNull.Value ? null : new int?(Convert.ToInt32(row[FORPCID].ToString())), 
                              IsFinal = row[ISFINAL] != DBNull.Value ? new bool?(Convert.ToBoolean(row[ISFINAL])) : null, 
                              TerminalName = row[TERMINALNAME] == DBNull.Value ? string.Empty : row[TERMINALNAME].ToString(), 
                              Details = row.Table.Columns.Contains(DETAILS) ? row[DETAILS] == DBNull.Value ? string.Empty : row[DETAILS].ToString() : "", 
                              IsBlind = (row.Table.Columns.Contains(ISBLIND) ? row[ISBLIND] == DBNull.Value ? 0 : row[ISBLIND].ToString() == "0" ? 0 : 1 : 0) != 0,
                              DisplayID = row.Table.Columns.Contains(DisplayID) && row[DisplayID] != DBNull.Value ? Convert.ToInt32(row[DisplayID].ToString()) : 0 
                            };
            return reading;
        }

        /// <summary>
        /// The result holds ReadingDetails, not Readings; an empty table gives an empty list.
        /// </summary>
        public static List<ReadingDetails> Map(DataTable table)
        {
            var readingdetails = new List<ReadingDetails>();

            foreach (DataRow row in table.Rows)
            {
                readingdetails.Add(Map(row));
            }

            return readingdetails;
        }

    }
}

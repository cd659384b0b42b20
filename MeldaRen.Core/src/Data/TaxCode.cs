/*
 * Reads tax codes, and pending scheduled tax or price changes, from stored procedures into lists.
 * Both methods run a procedure, copy each row into a new object and close the reader, so a
 * procedure that returns no rows gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.HelperClasses;
using System.Data;
namespace MeldaRen.Core.Data
{
    internal class TaxCode : BaseDataObject
    {
        public TaxCode()
        {
        }
        public TaxCode(string connectionString)
            : base(connectionString)
        {
        }
        public List<TaxCodeDetails> GetAllTaxCodes()
        {
            SqlDataReader dataReader = this.ExecuteStoredProc("GCUSP_GetTaxCodes");            
            List<TaxCodeDetails> retVal = new List<TaxCodeDetails>();
            while (dataReader.Read())
            {
                // Columns are taken by position, so the procedure must return the two string
                // columns first and the rate third. A NULL in either string column fails the cast.
                TaxCodeDetails taxCodeDetail = new TaxCodeDetails((string)dataReader[0], (string)dataReader[1], Convert.ToDecimal(dataReader[2]));
                retVal.Add(taxCodeDetail);
            }

            dataReader.Close();
            return retVal;
        }
        public List<ScheduledChange> GetScheduledChange(bool taxChange, bool priceChange)
        {
            // Both flags go to the procedure as bit parameters. Nothing is filtered on this side.
            this.SetInputParameter("@TaxChange", SqlDbType.Bit, taxChange);
            this.SetInputParameter("@PriceChange", SqlDbType.Bit, priceChange);
            SqlDataReader dataReader = this.ExecuteStoredProc("MC_GetScheduledChange");
            List<ScheduledChange> scheduledChanges = new List<ScheduledChange>();
            while (dataReader.Read())
            {
                ScheduledChange scheduledChange = new ScheduledChange()
                {
                    ChangeDescription = (string)dataReader["ChangeDescription"],
                    OldTaxCode = dataReader["OldTaxCode"] != DBNull.Value ? (string)dataReader["OldTaxCode"] : string.Empty,
                    NewTaxCode = dataReader["NewTaxCode"] != DBNull.Value ? (string)dataReader["NewTaxCode"] : string.Empty,
                    MinProduct = dataReader["MinProduct"] != DBNull.Value ? (string)dataReader["MinProduct"] : string.Empty,
                    MaxProduct = dataReader["MaxProduct"] != DBNull.Value ? (string)dataReader["MaxProduct"] : string.Empty,
                    PriceChangeDate = (DateTime)dataReader["PriceChangeDate"]
                };
                scheduledChanges.Add(scheduledChange);
            }
            dataReader.Close();
            return scheduledChanges;
        }
    }
}

/*
 * Applies tax code and price changes to products through one procedure and, for dated changes, may
 * create a one-time SQL Server Agent job to apply them later. The three public methods differ only
 * in which arguments they pass as null to ExecuteSPPriceChangeTaxInfo. Each then passes the
 * activation date and the returned rows to ScheduleAChange. When rows come back, a summary
 * procedure fills counts and flags on the same PendingChangesList. The job uses the databasename
 * app setting and the connection string from CheckConnectionString.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.Data.BaseObjects;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Smo.Agent;
namespace MeldaRen.Core.Data
{
    internal class ProductPrices: BaseDataObject 
    {
        public ProductPrices()
        {
        }

        public ProductPrices(string connectionString)
           : base(connectionString)
        {
        }

        public PendingChangesList UpdateTaxChangeInfo(string oldTaxId, string newTaxId, DateTime? activationDate, bool overWrite)
        {
            // The price arguments are null here, so only the tax code swap is sent. overWrite
            // passes through, and the old-tax-only flag is false.
            PendingChangesList changedProducts = ExecuteSPPriceChangeTaxInfo(oldTaxId, newTaxId, null, null, null, activationDate, overWrite, false);
            // If this is a future change then schedule the agent job
            ScheduleAChange(activationDate, changedProducts);
            return changedProducts;
        }
        public PendingChangesList UpdatePriceChangeInfo(decimal? priceChangeAmount, decimal? priceChangePercentage, decimal? roundTo, DateTime? activationDate, bool overWrite)
        {
            // Both tax ids are null, so the tax parameters go as DBNull and only the price
            // adjustment is sent.
            PendingChangesList changedProducts = ExecuteSPPriceChangeTaxInfo(null, null, priceChangeAmount, priceChangePercentage, roundTo, activationDate, overWrite,false);
            // If this is a future change then schedule the agent job
            ScheduleAChange(activationDate, changedProducts);
            return changedProducts;
        }
        public PendingChangesList UpdateTaxAndPriceChangeInfo(string oldTaxId, string newTaxId, DateTime? activationDate, decimal? priceChangeAmount, decimal? priceChangePercentage, decimal? roundTo, bool overWrite,bool applyPriceChangeToTax)
        {
            // applyPriceChangeToTax is sent as @ApplyPriceChangeOnlyToOldTaxCode.
            PendingChangesList changedProducts = ExecuteSPPriceChangeTaxInfo(oldTaxId, newTaxId, priceChangeAmount, priceChangePercentage, roundTo, activationDate, overWrite,applyPriceChangeToTax);
            // If this is a future change then schedule the agent job
            ScheduleAChange(activationDate, changedProducts);
            return changedProducts;
        }
        private void ScheduleAChange(DateTime? activationDate, PendingChangesList products)
        {
            // A job is created only when a date is given and the procedure returned no rows. With
            // rows, or with no date, nothing is scheduled.
            if (activationDate.HasValue && products.Count == 0)
            {
                // Get the database name to schedule the agent job against
                AppSettingsReader appConfigReader = new AppSettingsReader();
                string databaseName = (string)appConfigReader.GetValue("databasename", typeof(string));
                // Create the job
                SQLDBAgentJobs sqlDbAgentJob = new SQLDBAgentJobs();
                // The name joins a fixed prefix, the activation time and the current tick count,
                // so two requests for the same activation time still get distinct job names.
                Job sqlDBAgentJob = sqlDbAgentJob.CreateJob("Plus2TaxPriceChange_" + activationDate.Value.ToString("yyyy-MM-dd HH:mm:ss") + "_" + DateTime.Now.Ticks.ToString(), CheckConnectionString(), false, true);
                // Create the one job step                
                sqlDbAgentJob.CreateJobStep(sqlDBAgentJob, string.Format("Use {0}_{1} EXECUTE [{2}]",databaseName,DatabasePrefix.Members.ToString(),"MC_UpdateScheduledChange"));
                // The one-time schedule uses the value returned by EnsureJobDateTime, not the
                // caller's original time.
                activationDate = sqlDbAgentJob.EnsureJobDateTime(activationDate.Value);
                // Create the schedule to, soley dependent on the date the user inputs.
                sqlDbAgentJob.CreateJobSchedule(sqlDBAgentJob, activationDate.Value, null, FrequencyTypes.OneTime);
            }
        }
        private PendingChangesList ExecuteSPPriceChangeTaxInfo(string oldTaxId, string newTaxId, decimal? priceChangeAmount, decimal? priceChangePercentage, decimal? roundTo, DateTime? activationDate, bool overWrite,bool applyPriceChangeToTax)
        {
            PendingChangesList changedProducts = new PendingChangesList();
            // Null or empty tax ids become DBNull. The decimal parameters below are sent with
            // precision 18 and scale 2, or as DBNull when absent.
            this.SetInputParameter("@OldTaxID", SqlDbType.NVarChar, 15, string.IsNullOrEmpty(oldTaxId) ? DBNull.Value : (object)oldTaxId);
            this.SetInputParameter("@NewTaxID", SqlDbType.NVarChar, 15, string.IsNullOrEmpty(newTaxId) ? DBNull.Value : (object)newTaxId);
            this.SetInputParameter("@PriceChangeAmount", SqlDbType.Decimal, 9, priceChangeAmount.HasValue ? (object)priceChangeAmount.Value : (object)DBNull.Value, (byte)18, (byte)2);
            this.SetInputParameter("@PriceChangePercentage", SqlDbType.Decimal, 9, priceChangePercentage.HasValue ? (object)priceChangePercentage.Value : (object)DBNull.Value, (byte)18, (byte)2);
            this.SetInputParameter("@Rounding", SqlDbType.Decimal, 9, roundTo.HasValue ? (object)roundTo.Value : (object)DBNull.Value, (byte)18, (byte)2);
            // Only the date part is sent, so the time of day is dropped here, while the job name
            // and schedule keep the full value.
            this.SetInputParameter("@ActivationDate", SqlDbType.DateTime, activationDate.HasValue ? (object)activationDate.Value.Date : (object)DBNull.Value);
            this.SetInputParameter("@OverWrite", SqlDbType.Bit, overWrite);
            this.SetInputParameter("@ApplyPriceChangeOnlyToOldTaxCode", SqlDbType.Bit, applyPriceChangeToTax);
            SqlDataReader dataReader = this.ExecuteStoredProc("MC_UpdatePriceChangeTaxInfo");
            while (dataReader.Read())
            {
                PendingChanges pendingChanges = new PendingChanges
                {
                    ProductId = (string)dataReader["Id"],
                    ProductDescription = dataReader["Description"] != DBNull.Value ? (string)dataReader["Description"] : string.Empty,
                    OldTaxCodeID = dataReader["TaxCodeID"] != DBNull.Value ? (string)dataReader["TaxCodeID"] : string.Empty,
                    NewTaxCodeID = dataReader["PriceChangeTaxRateID"] != DBNull.Value ? (string)dataReader["PriceChangeTaxRateID"] : string.Empty,
                    Price = dataReader["Price"] != DBNull.Value ? (double)dataReader["Price"] : double.MinValue,
                    PriceChange = dataReader["PriceChange"] != DBNull.Value ? (double)dataReader["PriceChange"] : double.MinValue,
                    PriceChangeDate = (DateTime)dataReader["PriceChangeDate"]
                };
                changedProducts.Add(pendingChanges);
            }
            dataReader.Close();
            // Summary of changes made, obtain counts etc...
            if (changedProducts.Count > 0)
            {
               // The summary runs only when at least one product came back. With none, the list
               // keeps its default counts and flags.
               InsertPriceTaxChangeSummary(changedProducts,oldTaxId,priceChangeAmount,priceChangePercentage);
            }
            return changedProducts;
        }
        private void InsertPriceTaxChangeSummary(PendingChangesList pendingChangesList,string oldTaxId,decimal? priceChangeAmount,decimal? priceChangePercentage)
        {
            // The summary sends only the old tax id and the two price amounts, after
            // ResetParameters. It writes its figures into the list passed in rather than returning
            // them.
            this.ResetParameters();
            this.SetInputParameter("@OldTaxID", SqlDbType.NVarChar, 15, string.IsNullOrEmpty(oldTaxId) ? DBNull.Value : (object)oldTaxId);
            this.SetInputParameter("@PriceChangeAmount", SqlDbType.Decimal, 9, priceChangeAmount.HasValue ? (object)priceChangeAmount.Value : (object)DBNull.Value, (byte)18, (byte)2);
            this.SetInputParameter("@PriceChangePercentage", SqlDbType.Decimal, 9, priceChangePercentage.HasValue ? (object)priceChangePercentage.Value : (object)DBNull.Value, (byte)18, (byte)2);
            SqlDataReader dataReader = this.ExecuteStoredProc("MC_GetPendingPriceTaxChangeSummary");
            while (dataReader.Read())
            {
                // If several rows come back, each overwrites these fields and the last row wins.
                // Any nonzero TaxChange or PriceChange int means true, so 2 gives true and 0 gives
                // false.
                pendingChangesList.ProductCount = dataReader["ProductCount"] != DBNull.Value ? (int)dataReader["ProductCount"] : 0;
                pendingChangesList.TaxChange = dataReader["TaxChange"] != DBNull.Value ? Convert.ToBoolean((int)dataReader["TaxChange"]) : false;
                pendingChangesList.PriceChange = dataReader["PriceChange"] != DBNull.Value ? Convert.ToBoolean((int)dataReader["PriceChange"]) : false;
                pendingChangesList.TotalRows = dataReader["Rows"] != DBNull.Value ? (int)dataReader["Rows"] : 0;
            }
            dataReader.Close();
        }
    }
}

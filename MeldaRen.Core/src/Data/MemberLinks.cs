/*
 * Moves member link records between stored procedures and transport objects: a base record per
 * link id with a member status, the links under a main link, and per-link restrictions. Reads fill
 * parameters, run a procedure and convert each row through ReadLinkDataReader or
 * ReadRestDataReader. Single-row writes fill parameters and run a procedure that reports an id
 * through a ref int; they then call ResetParameters and count only an id above zero as success.
 * InsertRestrictions wraps its writes in one transaction, committing after the last row or rolling
 * back on the first failure.
 */
namespace MeldaRen.Core.Data
{
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    using MeldaRen.Core.Constants.MemberLink;
    using MeldaRen.Core.Data.BaseObjects;
    using MeldaRen.Core.Transport;
    using MeldaRen.Core.Transport.MemberLink;

    internal class MemberLinks : BaseDataObject
    {
        #region Constants All DB Columns 
        /// <summary>
        /// Column names shared by both row readers and Retrieve. MemberStatus maps to the column
        /// called Status, not MemberStatus.
        /// </summary>
        public const string LinkID = "LinkID";
        public const string LinkType = "LinkType";
        public const string LinkStatus = "LinkStatus";
        public const string MemberStatus = "Status";
        public const string RestrictionType = "RestrictionType";
        public const string Allowed = "Allowed";
        public const string OriginatorInd = "OriginatorInd";
        #endregion Constants All DB Columns
       
        /// <summary>
        /// Without arguments the object targets the Links database prefix.
        /// </summary>
        public MemberLinks() : base(DatabasePrefix.Links)
        {
        }

        public MemberLinks(DatabasePrefix prefix)
            : base(prefix)
        {
        }

        public MemberLinks(string connectionString)
            : base(connectionString)
        {
        }

        public MemberLinks(string dbName, string serverName)
            : base(dbName, serverName)
        {
        }

        public MemberLinkBaseDetails Retrieve(string linkID)
        {
            this.SetInputParameter("@LinkID", SqlDbType.NVarChar, 50, linkID);
            SqlDataReader dataReader = this.ExecuteStoredProc("GCUSP_GetMemberLinkBaseDetails");
            MemberLinkBaseDetails memberLinkBaseDetails = new MemberLinkBaseDetails();

            // Only the first row is read. With no row the returned object is still a fresh one: ID
            // and MemberStatus keep their defaults, and DataState is never set to Loaded.
            if (dataReader.Read())
            {
                memberLinkBaseDetails.ID = linkID;
                // The Status column must be non-null and fit in a byte. Its number is cast
                // straight to MemberLinkStatus, so a value with no matching enum member is not
                // rejected.
                memberLinkBaseDetails.MemberStatus = (MeldaRen.Core.Constants.MemberLink.MemberLinkStatus)System.Convert.ToByte(dataReader[MemberStatus]);
                memberLinkBaseDetails.DataState = DataState.Loaded;
            }

            dataReader.Close();

            return memberLinkBaseDetails;
        }

        public bool Insert(MemberLinkBaseDetails details)
        {
            this.SetInputParameter("@LinkID", SqlDbType.NVarChar, 50, details.ID);
            this.SetInputParameter("@Status", SqlDbType.TinyInt, (byte)details.MemberStatus);
            int newId = 0;
            // The result depends only on newId. Zero or a negative value, including the starting 0
            // if nothing is written back, yields false.
            this.ExecuteStoredProc("GCUSP_SetMemberLinkBaseDetails", ref newId);
            this.ResetParameters();

            if (newId <= 0)
            {
                return false;
            }

            return true;
        }

        public List<MemberLinkDetails> GetLinks(string linkID, MeldaRen.Core.Constants.MemberLink.LinkType type)
        {
            this.SetInputParameter("@MainLink", SqlDbType.NVarChar, 50, linkID);
            // LinkType.All means no type filter: @LinkType is left out rather than sent as the All
            // byte.
            if(type != MeldaRen.Core.Constants.MemberLink.LinkType.All)
                this.SetInputParameter("@LinkType", SqlDbType.TinyInt, (byte)type);
            SqlDataReader dataReader = this.ExecuteStoredProc("GCUSP_GetMemberLinks");
            List<MemberLinkDetails> memberLinkDetailsList = new List<MemberLinkDetails>();
            while (dataReader.Read())
            {
                memberLinkDetailsList.Add(this.ReadLinkDataReader(dataReader));
            }

            dataReader.Close();
            return memberLinkDetailsList;
        }

        public bool InsertLink(MemberLinkDetails details, string mainLinkID)
        {
            // mainLinkID is the owning link and details.LinkID the target. Type and status are
            // sent as their byte values.
            this.SetInputParameter("@MainLinkID", SqlDbType.NVarChar, 50, mainLinkID);
            this.SetInputParameter("@LinkTo", SqlDbType.NVarChar, 50, details.LinkID);
            this.SetInputParameter("@LinkType", SqlDbType.TinyInt, (byte)details.LinkType);
            this.SetInputParameter("@LinkStatus", SqlDbType.TinyInt, (byte)details.LinkStatus);
            int newId = 0;
            this.ExecuteStoredProc("GCUSP_SetMemberLink", ref newId);
            this.ResetParameters();

            if (newId <= 0)
            {
                return false;
            }

            return true;
        }

        public bool RemoveLink(string mainLinkID, string linkToRemove)
        {
            this.SetInputParameter("@MainLinkID", SqlDbType.NVarChar, 50, mainLinkID);
            this.SetInputParameter("@LinkIdToRemove", SqlDbType.NVarChar, 50, linkToRemove);
            int newId = 0;
            // Success is read the same way as for the inserts, from a positive value written into
            // newId.
            this.ExecuteStoredProc("GCUSP_RemoveMemberLink", ref newId);
            this.ResetParameters();

            if (newId <= 0)
            {
                return false;
            }

            return true;
        }

        public bool UpdateLink(MemberLinkDetails details, string mainLinkID)
        {
            // Sends the same four parameters as InsertLink, but to the update procedure.
            this.SetInputParameter("@MainLinkID", SqlDbType.NVarChar, 50, mainLinkID);
            this.SetInputParameter("@LinkTo", SqlDbType.NVarChar, 50, details.LinkID);
            this.SetInputParameter("@LinkType", SqlDbType.TinyInt, (byte)details.LinkType);
            this.SetInputParameter("@LinkStatus", SqlDbType.TinyInt, (byte)details.LinkStatus);
            int newId = 0;
            this.ExecuteStoredProc("GCUSP_UpdateMemberLink", ref newId);
            this.ResetParameters();

            if (newId <= 0)
            {
                return false;
            }

            return true;
        }

        public List<MemberLinkRestrictionDetails> GetRestrictions(string linkID)
        {
            this.SetInputParameter("@LinkID", SqlDbType.NVarChar, 50, linkID);
            SqlDataReader dataReader = this.ExecuteStoredProc("GCUSP_GetMemberRestrictions");
            List<MemberLinkRestrictionDetails> restrictionDetailsList = new List<MemberLinkRestrictionDetails>();
            while (dataReader.Read())
            {
                restrictionDetailsList.Add(this.ReadRestDataReader(dataReader));
            }

            dataReader.Close();
            return restrictionDetailsList;
        }

        public bool InsertRestrictions(List<MemberLinkRestrictionDetails> details, string linkID)
        {
            // The transaction opens once before the loop so that all restriction rows are written
            // together or none are. An empty list commits without writing and returns true.
            this.StartTransaction();
            foreach (MemberLinkRestrictionDetails restrictionDetailse in details)
            {
                // Parameters are added again on each pass because the finally block resets them
                // after every execution, including a failed one.
                this.SetInputParameter("@LinkID", SqlDbType.NVarChar, 50, linkID);
                this.SetInputParameter("@RestrictionType", SqlDbType.TinyInt, (byte)restrictionDetailse.RestrictionType);
                // Allowed is sent as bit 1 for true and 0 for false.
                this.SetInputParameter("@Allowed", SqlDbType.Bit, restrictionDetailse.Allowed ? 1 : 0);
                int newId = 0;
                try
                {
                    this.ExecuteStoredProc("GCUSP_SetMemberRestrictions", ref newId);
                }
                catch (System.Exception ex)
                {
                    // On the first failing row, the error is logged, the whole transaction is
                    // rolled back and the connection is closed. Later rows are not attempted and
                    // false is returned. The finally block still resets parameters before the
                    // method returns.
                    Errors.AppException.LogError("Error in InsertRestrictions", ex);
                    this.RollbackSqlTransaction();
                    this.CloseConnection();
                    return false;
                }
                finally
                {
                    this.ResetParameters();
                }
            }

            // This is reached only when every row ran without an exception. Unlike the single-row
            // writes, newId is not checked here.
            this.CommitSqlTransaction();
            this.CloseConnection();

            return true;
        }

        private MemberLinkDetails ReadLinkDataReader(SqlDataReader dr)
        {
            MemberLinkDetails retVal = new MemberLinkDetails();

            retVal.LinkID = System.Convert.ToString(dr[LinkID]);
            retVal.LinkType = (MeldaRen.Core.Constants.MemberLink.LinkType)System.Convert.ToByte(dr[LinkType]);
            retVal.LinkStatus = (MeldaRen.Core.Constants.MemberLink.LinkStatus)System.Convert.ToByte(dr[LinkStatus]);
            // Only an OriginatorInd of exactly 1 counts as originator; 0, 2 or any other byte
            // gives false. A NULL value throws in Convert.ToByte.
            retVal.IsOriginator = System.Convert.ToByte(dr[OriginatorInd]) == 1;            
            retVal.DataState = DataState.Loaded;

            return retVal;
        }

        private MemberLinkRestrictionDetails ReadRestDataReader(SqlDataReader dr)
        {
            MemberLinkRestrictionDetails retVal = new MemberLinkRestrictionDetails();

            retVal.RestrictionType = (MemberLinkRestrictionType)System.Convert.ToByte(dr[RestrictionType]);
            // Same rule as OriginatorInd: only 1 means allowed, and a NULL value throws.
            retVal.Allowed = System.Convert.ToByte(dr[Allowed]) == 1;
            retVal.DataState = DataState.Loaded;

            return retVal;
        }
    }
}

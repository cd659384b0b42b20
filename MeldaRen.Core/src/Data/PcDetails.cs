using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Data
{
    public class PcDetails : BaseObjects.BaseDataObject, IPcDetails
    {
        #region Constructors

        public PcDetails(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName) : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
        }

        public PcDetails() : base(DatabasePrefix.System)
        { 
            
        }

        #endregion

        /// <summary>
        /// Gets the pc id for the given computer name
        /// </summary>
        /// <returns></returns>
        public int GetPcId(string computerName)
        {
            ResetParameters();

            // Set Inputs
            SetInputParameter("@ComputerName", SqlDbType.NVarChar, computerName);
            // The cast throws if the procedure returns no row or NULL, for example when the
            // computer name is not registered.
            return (int)ExecuteScalar("GCUSP_GetPcId");
        }

        public string GetPcName(int pcId)
        {
            ResetParameters();

            // Set Inputs
            SetInputParameter("@PCID", SqlDbType.Int, pcId);
            // Returns null if the procedure yields no row. A non-string result makes the cast
            // throw.
            return (string)ExecuteScalar("GCUSP_GetPcName");
        }

        /// <summary>
        /// Save the PC's login details 
        /// </summary>
        /// <param name="pcId"></param>
        /// <param name="siteId"></param>
        public void RecordPcLogin(int pcId, string siteId)
        {
            ResetParameters();

            // Set Inputs
            SetInputParameter("@PcId", SqlDbType.Int, pcId);
            SetInputParameter("@SiteId", SqlDbType.NVarChar, 15, siteId);
            ExecuteScalar("GCUSP_RecordPcLogin", CommandType.StoredProcedure);
        }

        /// <summary>
        /// Method To Get All Pos Check-In Sites And Pc Details
        /// </summary>
        /// <param name="siteId">Pass Site Id if required</param>
        /// <returns></returns>
        public DataTable GetEPosCheckInSitesAndPCs(string siteId)
        {
            ResetParameters();

            // An empty site id is sent as null, so both empty and null reach the procedure the
            // same way.
            if (string.IsNullOrEmpty(siteId))
                siteId = null;

            SetInputParameter("@SiteId", SqlDbType.NVarChar, 15, siteId);

            return ExecuteDataTable("GCUSP_GetEPosCheckInSitesAndPCs", CommandType.StoredProcedure);    
        }

        /// <summary>
        /// Method To Get Pc Details Of A Section
        /// </summary>
        /// <param name="pcId">PC Id</param>
        /// <param name="sectionName">Section Name To Get Details</param>
        /// <returns></returns>
        public DataTable GetPCDetails(int pcId, string sectionName)
        {
            ResetParameters();
            SetInputParameter("@PcId", SqlDbType.Int, pcId);

            SetInputParameter("@SectionName", SqlDbType.NVarChar, 25, sectionName);
            return ExecuteDataTable("GCUSP_GetPCDetails", CommandType.StoredProcedure);
        }

        /// <summary>
        /// Writes one insert-or-update call per dictionary entry, each with its own parameter
        /// reset. The calls are not wrapped in a transaction, so a failure part way through leaves
        /// the earlier entries saved.
        /// </summary>
        public void SaveGeneralSettings(int pcId, string sectionName, Dictionary<string, string> pcSettings)
        {
            // All checks run before any database call, so invalid input saves nothing. An empty
            // dictionary passes the checks and writes nothing.
            if (pcId<1)
            {
                throw new Exception("Method:SaveGeneralSettings: Invalid PcId");
            }
            if (string.IsNullOrEmpty(sectionName))
            {
                throw new Exception("Method:SaveGeneralSettings: SectionName cannot be set to null");
            }
            if (pcSettings == null)
            {
                throw new Exception("Method:SaveGeneralSettings: Pc settings canno be set to null");
            }
            foreach (var item in pcSettings)
            {
                ResetParameters();

                // Set Inputs
                SetInputParameter("@PcId", SqlDbType.Int, pcId);
                SetInputParameter("@SectionName", SqlDbType.NVarChar, 25, sectionName);
                // Keys and section names are declared at 25 characters and values at 2000, so
                // longer text does not fit the parameter.
                SetInputParameter("@ItemName", SqlDbType.NVarChar, 25, item.Key);
                SetInputParameter("@Val", SqlDbType.NVarChar, 2000, item.Value);

                // Run Proc
                ExecuteNonQuery("GCUSP_InsertUpdatePcDetails");
            }

        }

        /// <summary>
        /// Method To Get General Pc Setting
        /// </summary>
        /// <param name="pcId">PcId</param>
        /// <param name="siteId">Site Id</param>
        /// <param name="sectionName">Section Name</param>
        /// <returns></returns>
        public DataTable GetGeneralPcSettings(int pcId, string siteId, string sectionName)
        {
            ResetParameters();

            // Set Inputs
            SetInputParameter("@PcId", SqlDbType.Int, pcId);
            // The section name is declared at 50 characters here, while the save and
            // read-by-section methods use 25.
            SetInputParameter("@SectionName", SqlDbType.NVarChar, 50, sectionName);
            SetInputParameter("@SiteId", SqlDbType.NVarChar, 15, siteId);
            return ExecuteDataTable("GCUSP_GetGeneralPcSettings",CommandType.StoredProcedure);
        }

        /// <summary>
        /// Method To Get Configurable Application List
        /// </summary>
        /// <returns>Returns Datatable Containing Application List</returns>
        public DataTable GetApplicationLists()
        {
            ResetParameters();
            return ExecuteDataTable("GCUSP_GetApplicationLists", CommandType.StoredProcedure);
        }

        /// <summary>
        /// Method To Get COM Port Details
        /// </summary>
        /// <param name="pcId">Pc Id</param>
        /// <param name="applicationName">Application Name</param>
        /// <returns>Returns Datatable Containing COM Port Details</returns>
        public DataTable GetCommPortDetails(int pcId, string applicationName)
        {
            ResetParameters();

            // inputs
            SetInputParameter("@PcId", SqlDbType.Int, pcId);
            SetInputParameter("@ApplicationName", SqlDbType.NVarChar, 50, applicationName);

            return ExecuteDataTable("GCUSP_GetCommPortDetails", CommandType.StoredProcedure);
        }

        /// <summary>
        /// Get Version Of All Sections
        /// </summary>
        /// <returns>List Of Application Version</returns>
        public List<ApplicationVersion> GetApplicationVersions()
        {
            List<ApplicationVersion> lstVersions = new List<ApplicationVersion>();
            ResetParameters();   
            DataTable versionTable = ExecuteDataTable("GCUSP_GetApplicationVersions", CommandType.StoredProcedure);

            // Module and Version map to Name and Version. Convert.ToString turns a DBNull into an
            // empty string.
            foreach (DataRow row in versionTable.Rows)
            {
                var version = new ApplicationVersion
                {
                    Name = Convert.ToString(row["Module"]),
                    Version = Convert.ToString(row["Version"])
                };
                lstVersions.Add(version);
            }
            return lstVersions;
        }

        /// <summary>
        /// Method To Get COM Port List By PC Id And Application Name
        /// </summary>
        /// <param name="pcId">Pc Id</param>
        /// <param name="applicationName">Application Name</param>
        /// <returns>Returns List Of COM Ports</returns>
        public List<ComPort> GetCommPorts(int pcId, string applicationName)
        {
            // Get all details from DB
            DataTable commDetails = GetCommPortDetails(pcId, applicationName);

            // Convert Data Table To Com PorT List
            var commPortList = ConvertDataTableToComPortList(applicationName, commDetails);

            return commPortList;
        }

        /// <summary>
        /// Turns the flat rows (SectionName, ItemName, Val) into one ComPort per port section, in
        /// the order the sections first appear. An empty table gives an empty list.
        /// </summary>
        internal List<ComPort> ConvertDataTableToComPortList(string applicationName, DataTable data)
        {
            List<ComPort> commPortList = new List<ComPort>();
            int portId = 0;
            // This object is only a placeholder. The first row always has a port number other than
            // 0 and replaces it, unless a section resolves to port 0, whose settings would then be
            // written to an object that never reaches the list.
            ComPort commPort = new ComPort();

            // Data must be alphabetically ordered
            // each com port consists of a number of keys

            // iterate through them and map to bits in the Com Port class
            foreach (DataRow rw in data.Rows)
            {
                string rwSection = Convert.ToString(rw["SectionName"]);
                // The port number is the section name with the application name plus "ComPort"
                // stripped from the front, so "TillComPort3" for application "Till" gives 3. A
                // section that does not follow this pattern makes Convert.ToInt32 throw.
                int rwPortNumber = Convert.ToInt32(rwSection.Remove(0, (applicationName + "ComPort").Length));

                // Check to see if we are onto a new port Section
                if (rwPortNumber != portId) 
                {
                    portId = rwPortNumber;
                    commPort = new ComPort { Port = portId };
                    commPortList.Add(commPort);
                }

                int intVal;
                // Rows whose value does not parse as an integer are skipped, so the property keeps
                // its ComPort default. Item names not listed below are ignored as well.
                if (Int32.TryParse((Convert.ToString(rw["Val"])), out intVal))
                {
                    string itemName = Convert.ToString(rw["ItemName"]);
                    switch (itemName)
                    {
                        case "BaudRate":
                            commPort.BaudRate = commPort.ToBaudRate(intVal);
                            break;
                        case "Databits":
                            commPort.Databits = commPort.ToDataBits(intVal);
                            break;
                        case "DevicePrefix":
                            // The stored value is one higher than the prefix index, so a stored 1
                            // becomes 0.
                            commPort.DevicePrefix = intVal - 1;
                            break;
                        case "DeviceType":
                            commPort.DeviceType = commPort.ToDeviceType(intVal);
                            break;
                        case "Handshaking":
                            commPort.Handshaking = commPort.ToHandshake(intVal);
                            break;
                        case "Parity":
                            commPort.Parity = commPort.ToParity(intVal);
                            break;
                        case "DeviceSwipeType":
                            commPort.SwipeType = commPort.ToSwipeType(intVal);
                            break;
                        case "Stopbits":
                            commPort.Stopbits = commPort.ToStopBits(intVal);
                            break;
                        case "BoardCount":
                            commPort.BoardCount = intVal;
                            break;
                    }
                }
            }
            return commPortList;
        }

        /// <summary>
        /// Gets ped IPAddresses By SiteID
        /// </summary>
        /// <param name="siteId"></param>
        /// <returns>List of all valid IPAddresses</returns>
        public List<string> GetPedIpAddressesBySite(string siteId)
        {
            ResetParameters();

            SetInputParameter("@SiteId", SqlDbType.NVarChar, siteId);
            DataTable data = ExecuteDataTable("GCUSP_GetPedIpAddressesBySite", CommandType.StoredProcedure);
            List<string> result = new List<string>();
            foreach (DataRow row in data.Rows)
            {
                result.Add(Convert.ToString(row["Val"]));
            }
            return result;
        }
    }
}
